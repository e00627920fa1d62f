namespace IXRIRIO.StandardTrovis3730_TV4
{
    /// <summary>
    /// Where a row of the Kv table comes from (column "Herkunft").
    /// </summary>
    public enum ECharacteristicOrigin
    {
        CharacteristicOriginIxririo = 0,
        CharacteristicOriginUserDefined = 1
    }
}
