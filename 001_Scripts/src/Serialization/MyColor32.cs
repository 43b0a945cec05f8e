/*
 * Lets protobuf-net serialize Unity Color32 values by standing in for them with this class. The
 * four byte channels are stored as fields 1 to 4. AddToSerializer registers the surrogate on the
 * default model, and the implicit operators copy the channels in each direction.
 */
using UnityEngine;
using ProtoBuf;
using ProtoBuf.Meta;

[ProtoContract]
public class MyColor32 {

    public MyColor32() {
        r = 0;
        g = 0;
        b = 0;
        a = 0;
    }

    public MyColor32(byte x, byte y, byte z, byte w) {
        r = x;
        g = y;
        b = z;
        a = w;
    }

    [ProtoMember(1)]
    public byte r {
        get;
        set;
    }
    [ProtoMember(2)]
    public byte g {
        get;
        set;
    }
    [ProtoMember(3)]
    public byte b {
        get;
        set;
    }
    [ProtoMember(4)]
    public byte a {
        get;
        set;
    }

    public static void AddToSerializer() {
        // Only registers once, so calling this again is harmless.
        if (!RuntimeTypeModel.Default.CanSerialize(typeof(Color32))) {
            RuntimeTypeModel.Default.Add(typeof(Color32), true).SetSurrogate(typeof(MyColor32));
        }
    }

    public static implicit operator Color32(MyColor32 v) {
        return new Color32(v.r, v.g, v.b, v.a);
    }

    public static implicit operator MyColor32(Color32 v) {
        return new MyColor32(v.r, v.g, v.b, v.a);
    }

}
