/// <summary>
/// Computes an 8-bit CRC with initial value zero over byte_count bytes starting at indx_start, or
/// the whole array when byte_count is -1. Each byte is processed least-significant bit first,
/// XORing 0x18 and then setting the top bit after the shift.
/// </summary>
public static class Crc8
{
    public static byte gen(byte[] data_in, int indx_start = 0, int byte_count = -1)
    {
        if (byte_count == -1) byte_count = data_in.Length;
        byte poly = 0x18; // (x^8 + x^5 + x^4 + x^0)    

        byte count, u_byte;
        byte newByte, crcFlag;
        byte crc = 0;

        for (int n = 0; n < byte_count; n++)
        {
            u_byte = data_in[indx_start + n];

            for (count = 8; count > 0; count--)
            {
                crcFlag = (byte)((crc ^ u_byte) & 0x01);

                if (crcFlag == 1) crc = (byte)(poly ^ crc);

                newByte = (byte)((crc >> 1) & 0x7F);
                crc = newByte;

                if (crcFlag == 1) crc = (byte)(crc | 0x80);
                u_byte = (byte)(u_byte >> 1);
            }
        }
        return crc;
    }
}
