/*
 * Empty component marked ExecuteInEditMode; it defines no members or behaviour.
 */
using UnityEngine;

[ExecuteInEditMode]
public class WbSteamManager : MonoBehaviour
{
}
