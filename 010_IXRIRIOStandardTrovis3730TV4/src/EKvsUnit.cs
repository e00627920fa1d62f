namespace IXRIRIO.StandardTrovis3730_TV4
{
    /// <summary>
    /// Unit of the flow coefficient of a valve (column "Kvs" or "Cv" of the Kv table).
    /// </summary>
    public enum EKvsUnit
    {
        KvsUnitKv = 0,
        KvsUnitCv = 1
    }
}
