namespace IXRIRIO.SdcCommands2
{
    /// <summary>
    /// Command codes of the SCS2 protocol, as the client (023) sends them.
    /// </summary>
    public enum TCPCommandTypeEnum : byte
    {
        CMDDISCONNECTCONNECTION = 0,
        CMDGETSERVERPROPERTIES = 1,
        SETLANGUAGE = 2,
        CMDPING = 3,
        SETSCMTYPENAME = 4,
        GETMODULENAME = 5,
        GETPOSSIBLECONNECTIONS = 6,
        SETCONNECTION = 7,
        SETCOMMUNICATIONPARAMETERS = 8,
        GETCOMMUNICATIONPARAMETER = 9,
        CONNECTTODEVICE = 10,
        DISCONNECTFROMDEVICE = 11,
        ISDEVICECONNECTED = 12,
        SETNOTIFICATIONMETHOD = 13,
        GETNOTIFICATIONMETHOD = 14,
        TESTNOTIFICATION = 15,
        REGISTERMONITORFUNCTION = 16,
        GETMONITORFUNCTIONS = 17,
        UNREGISTERMONITORFUNCTION = 18,
        ADDGROUP = 19,
        CLEARGROUP = 20,
        CLEARALLGROUPS = 21,
        GETGROUPUPDATE = 22,
        READGROUPASYNC = 23,
        READGROUPCYCLICREGISTER = 24,
        ABORTASYNCGROUPACTION = 25,
        WRITEGROUPASYNC = 26,
        GETCOMMUNICATIONPARAMETERNAMES = 27
    }

    /// <summary>
    /// First answer of the server at login. The client asks for a password on CHALLENGING and
    /// gives up on WRONGPASSWORD; any other value lets it in.
    /// </summary>
    public enum TCPServerAnswer : byte
    {
        CONNECTION_ACCEPTED = 0,
        CHALLENGING = 1,
        WRONGPASSWORD = 2
    }
}
