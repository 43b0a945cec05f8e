/*
 * Lets protobuf-net serialize Unity AudioClip objects by standing in for them with this class. It
 * captures the clip's metadata and its interleaved sample buffer and, in the editor, the
 * importer's 3D and streaming settings. It rebuilds a clip through AudioClip.Create plus SetData.
 * AddToSerializer must run before any AudioClip is serialized, so the default model routes clips
 * through the two implicit conversions.
 */
using UnityEngine;
using UnityEditor;
using ProtoBuf;
using ProtoBuf.Meta;

[ProtoContract]
public class MyAudioClip
{
    public MyAudioClip()
    {
        channels = 0;
        frequency = 0;
        length = 0;
        name = string.Empty;
        samples = 0;
        data = new float[0];
        is3D = false;
        stream = false;
    }
    public MyAudioClip(AudioClip clip)
    {
        // A null clip leaves every property at its type default, so name and data stay null.
        if (clip == null)
            return;
        channels = clip.channels;
        frequency = clip.frequency;
        length = clip.length;
        name = clip.name;
        samples = clip.samples;
        // Samples are per channel and interleaved, so 44100 stereo samples need 88200 floats.
        data = new float[clip.samples * clip.channels];

        var path = AssetDatabase.GetAssetPath(clip);
        var importer = AssetImporter.GetAtPath(path) as AudioImporter;
        // A clip with no AudioImporter at its asset path, such as one created at runtime, keeps
        // is3D and stream false.
        if (importer != null)
        {
            is3D = importer.threeD;
            stream = importer.loadType == AudioImporterLoadType.StreamFromDisc;
        }

        clip.GetData(data, 0);
    }

    [ProtoMember(1)]
    public int channels { get; set; }
    [ProtoMember(2)]
    public int frequency { get; set; }
    [ProtoMember(3)]
    public float length { get; set; }
    [ProtoMember(4)]
    public string name { get; set; }
    [ProtoMember(5)]
    public int samples { get; set; }
    [ProtoMember(6)]
    public float[] data { get; set; }
    [ProtoMember(7)]
    public bool is3D { get; set; }
    [ProtoMember(8)]
    public bool stream { get; set; }

    public static void AddToSerializer() {
        // The check keeps repeated calls from registering AudioClip twice.
        if (!RuntimeTypeModel.Default.CanSerialize(typeof(AudioClip))) {
            RuntimeTypeModel.Default.Add(typeof(AudioClip), true).SetSurrogate(typeof(MyAudioClip));
        }
    }

    public static implicit operator AudioClip(MyAudioClip mc)
    {
        var ret = AudioClip.Create(mc.name, mc.samples, mc.channels, mc.frequency, mc.is3D, mc.stream);
        // Writes the stored buffer from sample offset 0, so data must hold samples times channels
        // values.
        ret.SetData(mc.data, 0);

        return ret;
    }

    public static implicit operator MyAudioClip(AudioClip clip)
    {
        return new MyAudioClip(clip);
    }
}
