namespace IXRIRIO.FENTELOR
{
	/// <summary>
	/// Selects which table of Konstants to use: HR for HR_Blocks, COIL for COIL_Blocks.
	/// </summary>
	public enum MDBTYPE
	{
	    HR,
	    COIL
	}

	/// <summary>
	/// The numeric values are not in declaration order, so keep each explicit value when adding or
	/// reordering members.
	/// </summary>
	public enum DataType
	{
		ByteNoOffset = 0,
		Byte = 1,
		Int16Intel = 2,
		Int16IntelElement = 17,
		Int16IntelMDBReg = 6,
		Int16IntelMDBSollIst = 7,
		ByteTemp = 3,
		ByteRoomRef = 4,
		ErrMsgCodeFrom2Reg = 5,
		DayOfYear = 10,
		Text = 15,	//8bit char array. no length. string ends with zero. zero value character has to be removed in returned string
		ByteArray = 16,	//UCHAR with element length
		ArrayOf12Bytes = 18, // KT2.50 and greater 202 - 206
        CoilByte = 19,
        BitsInByte = 20,
        ByteWMZ1ModeOrTariff = 21,
        Int16IntelMDBRegArray = 22, //Short with length
        ByteWMZAllBits = 23, //all bits of nSub whole registers
        TypeUnknown = -1,
	}
}
