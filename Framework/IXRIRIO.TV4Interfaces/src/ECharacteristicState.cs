namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// State of a characteristic computed by a module (e.g. a valve characteristic).
    /// </summary>
    public enum ECharacteristicState
    {
        CharacteristicStateNotCalculated = 0,
        CharacteristicStateOk = 1,
        CharacteristicStateIsOutOfRange = 2
    }
}
