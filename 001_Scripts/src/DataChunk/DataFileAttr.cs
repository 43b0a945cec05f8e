using System;

public class DataFileAttr : Attribute
{
    //---------------------------
    #region Members
    public DataListInfo dataListInfo      = DataListInfo.None;
    public DataInfo dataInfo              = DataInfo.None;

    public string Signature               = "Wbb";
    public int VersionMain                = 1;
    public int VersionSub                 = 1;
    #endregion
    //---------------------------
    #region DataFileAttr
    public DataFileAttr(string signature, int mainVersion, int subVersion)
    {
        this.Signature = signature;
        this.VersionMain = mainVersion;
        this.VersionSub = subVersion;
    }
    //---------------------------
    public DataFileAttr(string signature, int mainVersion, int subVersion, DataListInfo info)
    {
        this.Signature = signature;
        this.VersionMain = mainVersion;
        this.VersionSub = subVersion;

        this.dataListInfo = info;
    }
    //---------------------------
    public DataFileAttr(string signature, int mainVersion, int subVersion, DataListInfo info, DataInfo dataInfo)
    {
        this.Signature = signature;
        this.VersionMain = mainVersion;
        this.VersionSub = subVersion;

        this.dataListInfo = info;
        this.dataInfo = dataInfo;
    }
    #endregion
}

public class DataChunkAttr : Attribute
{
    public DataInfo dataInfo;
    public DataChunkAttr(DataInfo dataInfo)
    {
        this.dataInfo = dataInfo;
    }
}
