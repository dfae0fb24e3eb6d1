namespace SeldeRo
{
    /// <summary>
    /// Command codes of KAR_FLI_AFD, sent in byte 1 of each HID request.
    /// </summary>
    public enum ControlCodesFLI : byte
    {
        GET_FUEL = 0x01,
        GET_SETTINGS = 0x02,
        SET_SETTINGS = 0x03,
        CAL_TABLE_READ = 0x04,
        CAL_TABLE_WRITE = 0x05,
        SERIAL_NUMBER = 0x06
    }
}
