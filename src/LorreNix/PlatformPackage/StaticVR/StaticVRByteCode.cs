namespace LorreNix.PlatformPackage.StaticVR
{
    public enum StaticVRByteCode {
	    START_SOLVIRA_PROTOCOL = 86, // 0x56 // 'V'
	    START_DATAFLOW = 17, // 0x11
	    STOP_DATAFLOW = 16, // 0x10
        SET_FREQUENCY_75HZ = 70, // 0x46 // 'F'
        KEEP_AWAKEN = 17, // 0x11
        GET_NAME = 8
    }
}
