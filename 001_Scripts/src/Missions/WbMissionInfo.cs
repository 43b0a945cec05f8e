/*
 * Holds what a mission needs from the player and renders the missing items as text.
 * WbMissionRequirements keeps one flag per kind of requirement together with the lists behind
 * them. IsCompatible is true only when every flag is false. getRequirementsDescription returns "-"
 * in that case. If a mod is missing, it returns only the mod message with player names. Otherwise
 * it lists each flagged requirement line by line.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Text;

public class WbMissionInfo
{
    
    private string MissionSummary { get; set; }

    public WbMissionInfo()
    {
      
    }
}

/// <summary>
/// Class holding mission requirements
/// </summary>
public class WbMissionRequirements
{
    public bool vehicleIDNeeded = false;
    public bool vehicleFunctionNeeded = false;

    public List<string> vehicleIDs = new List<string>();
    public List<WbVehicleFunction> vehicleFunctions = new List<WbVehicleFunction>();
    /// <summary>
    /// Read by the same index as vehicleFunctions, so both lists must stay aligned.
    /// </summary>
    public List<bool> isWorkingHeight = new List<bool>();
    
    public WbPlayerLevel playerLevel;
    public bool playerLevelNeeded = false;
    
    public WbBuildingType buildingTyp;
    public bool buildingTypeNeeded = false;

    public bool unlockNeeded = false;
    public bool modMissing = false;

    /// <summary>
    /// Read only when modMissing is set.
    /// </summary>
    public List<string> playerNames = new List<string>();

    
    public WbMissionRequirements()
    {
    }
    /// <summary>
    /// Checks if the mission is compatible with the player
    /// </summary>
    public bool IsCompatible
    {
        get
        {
            return !vehicleIDNeeded && !vehicleFunctionNeeded && !playerLevelNeeded && !buildingTypeNeeded && !unlockNeeded && !modMissing;
        }
    }

    /// <summary>
    /// Gives functionality to display descriptions about what the player is missing to play the mission
    /// </summary>
    public string getRequirementsDescription()
    {
        if (IsCompatible)
            return "-";

        if (modMissing)
        {
            string retVal = WbTextManager.getText("modMissionMissingOnClient", false);
            StringBuilder sb = new StringBuilder();
            foreach (string playerName in playerNames)
            {
                sb.Append("- ");
                sb.Append(playerName);
                sb.Append("\n");
            }

            // The player lines fill the first format slot of the localized text, wrapped in
            // bracketed color tags.
            retVal = string.Format(retVal, "[fec106]" + sb.ToString() + "[ffffff]");

            return retVal;
        }

        StringBuilder reqString = new StringBuilder();

        reqString.Append(WbTextManager.getText("missingRequirementsText", false));
        reqString.Append("\n\n");

        //Vehicle IDs
        if (vehicleIDNeeded)
        {
            foreach (string veh in vehicleIDs)
            {
                reqString.Append("- ");
                reqString.Append(WbTextManager.getText(veh, false));
                reqString.Append("\n");
            }
        }

        //Vehicle Function
        if (vehicleFunctionNeeded)
        {
            int index = 0;
            foreach (WbVehicleFunction vehFunction in vehicleFunctions)
            {
                reqString.Append("- ");
                reqString.Append(WbVehicleFunction.getVehicleFunctionDescription(vehFunction.category, vehFunction.subCategory));
                // Working height is shown for concrete pumps and for hooks other than Hook_Rank1
                // and Hook_Container.
                if(vehFunction.category == WbVehicleFunctionCategory.ConcretePump || 
                    (vehFunction.category == WbVehicleFunctionCategory.Hook && 
                    vehFunction.subCategory != WbVehicleFunctionSubCategory.Hook_Rank1 &&
                    vehFunction.subCategory != WbVehicleFunctionSubCategory.Hook_Container ))
                {
                    // A true entry wraps the height in a highlight color tag, and the closing tag
                    // restores the normal color.
                    if (isWorkingHeight[index])
                        reqString.Append("[ff0000]");

                    reqString.Append(" (");
                    // Rounded up, so a working height of 12.2 is shown as "(13 m)".
                    reqString.Append(Mathf.CeilToInt(vehFunction.workingHeight));
                    reqString.Append(" m)");

                    if (isWorkingHeight[index])
                        reqString.Append("[ffffff]");
                }
                reqString.Append("\n");
                // Advanced for every function, including those without a height, to keep the index
                // aligned with isWorkingHeight.
                index++;
            }
        }

        //player level
        if (playerLevelNeeded)
        {
            reqString.Append("- ");
            reqString.Append(string.Format(WbTextManager.getText("playerLevel", false), (int)playerLevel));
            reqString.Append("\n");
        }

        //Building type
        if (buildingTypeNeeded)
        {
            reqString.Append("- ");
            // The building type's enum name prefixed with "bt" is used as the text key, so each
            // enum value needs a matching text entry.
            reqString.Append(string.Format(WbTextManager.getText("unlockedBuildingType", false), WbTextManager.getText("bt" + buildingTyp.ToString(), false)));
        }

        return reqString.ToString();
    }
}
