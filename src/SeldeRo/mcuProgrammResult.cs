/*
 * Defines the status object that a programming run reports through, a byte buffer holding one
 * memory image, and the constants that tell flash buffers from EEPROM buffers.
 */
using System.IO.Ports;
using Microsoft.Win32;
using System.Windows.Forms;

namespace SeldeRo
{
   internal class mcuProgrammResult
    {
        public bool Success = false;
        public string ErrorText = "";
        public string ErrorCode = "";
        public bool Error = false;
        public int Percent = 0;
    }

    public class memory
    {
        public byte[] data;
        public int data_len = 0;
        public int typeBlock = memBlockTypes.FLASH;

        public memory(int WordsInFlashPage, int ByteInFlashWord, int TotalPagesInFlash, int type)
        {
            // The buffer is sized for the whole memory; for example, 64 words × 2 bytes × 256
            // pages gives 32768 bytes.
            data = new byte[WordsInFlashPage * ByteInFlashWord * TotalPagesInFlash];
            typeBlock = type;
        }
    }
    public class memBlockTypes
    {
        public const int FLASH = 0;
        public const int EEPROM = 1;
    }
}
