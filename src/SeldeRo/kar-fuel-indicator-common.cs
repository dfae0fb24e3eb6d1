using System;
using System.IO.Ports;

using System.Xml;

namespace SeldeRo
{
    //Информация о канале
    public class KAR_FLI_Channel
    {
        /// <summary>
        /// Fields of one channel, filled by callers. Nothing in this file reads or writes them.
        /// </summary>
        public int fuel_fact;
        public int freq;
        public int temp;
        public int volt;
        public int alert;
    }

    //Информация о стоянке
    public class Parking
    {
        public int channel;
        public DateTime timeBegin;
        public DateTime timeEnd;
        public int levelBegin;
        public int levelEnd;
        public int refuel;
        public int coord_start_N;
        public int coord_start_W;
        public int coord_stop_N;
        public int coord_stop_W;
        public int heure;
    }

    //Информация о дивижении
    public class InMotion
    {
        public int channel;
        public DateTime timeBegin;
        public DateTime timeEnd;
        public int levelBegin;
        public int levelEnd;
        public bool extreme;
        public int coord_start_N;
        public int coord_start_W;
        public int coord_stop_N;
        public int coord_stop_W;
    }

    //Информация о информации ГЛОНАСС
    public class Glonass
    {
        public string date;
        public int coord_N;
        public int coord_W;
        public int sattelites;
        public int heure;
        public int speed;
    }

    //Ошибка в таблице калибровки
    public class checkCellTableResult
    {
        public bool haveError;
        public string errorText;
    }

    //Индикатор
    public class FuelIndicator
    {
        // объект последовательного порта
        protected SerialPort port;

        // флаг подключения к индикатору
        protected bool PortOpen;

        // количество калибровочных точек
        public int calRowsCount;

        // флаг разности каналов(fli-d - 2 канала с разными настройками)
        protected bool diffMode;

        // максимальная частота
        protected int max_input_freq;

        //максимальное напряжение
        protected double max_input_volt;

        //максимальное значение относительного уровня
        protected int max_input_levl;

        //максимальное значение выходного топлива
        public int max_ouput_fuel;

        //максимальное значение уровня усреднения
        public int max_avrg_level;

        //поддерживаемые режимы
        public int[] support_modes;

        //поддерживаемые режимы сохранения
        public int[] support_savemodes;

        //поддерживаемые источники температуры
        public int[] support_tempsensors;

        //поддерживаемые режими для каналов
        public int[][] support_tank_modes;

        // таблицы калибровки
        public int[,] cal0 = new int[20, 2];
        /// <summary>
        /// Each table is calRowsCount rows of (input, output) pairs: 20 here, and KAR_FLI_D2 and
        /// KAR_FLI_AFD make their own longer tables. Column 0 is the input level and column 1
        /// is the output fuel value. Row index i matches calibration point i in the device
        /// protocol.
        /// </summary>
        public int[,] cal1 = new int[20, 2];

        // текущие показания
        public int[] fuel = new int[2];
        /// <summary>
        /// Every per-channel array has two slots: index 0 is channel 1 and index 1 is channel 2.
        /// </summary>
        public float[] koef_anal = new float[2];
        public float[] koef_freq = new float[2];
        public int[] freq_value = new int[2];
        public float[] volt_value = new float[2];
        public int[] temp_value = new int[2];

        // объем бака
        public int[] fuelTank = new int[2];

        // порог срабатывания тревоги
        public int[] fuelAlert = new int[2];

        // количество ошибочных чтений
        public int ErrorRead;

        // порог ошибочных чтений, после которого связь считается потерянной
        public int ErrorReadThreshold = 3;

        // адреса 
        public int[] Addrs = new int[2];

        // режим
        public byte mode;

        // уровень усреднения уровня топлива
        public byte AvrgLevel;

        /// <summary>
        /// This is stored 1-based here. KAR_FLI_D sends it to the device as TempSource - 1 and adds
        /// 1 back when reading.
        /// </summary>
        public int TempSource;

        // второй канал отключен
        public bool Channel2Disable;

        // режим сохранения
        public byte savemode;

        // таймаут
        public ushort Timeout;

        // серийный номер, версии прошивки и платы
        public string serial = "";
        public string ver_fw = "";
        public string ver_hw = "";

        // данные о стоянках
        public Parking[] parkings = new Parking[1000];

        // данные о движениях
        public InMotion[] inmotions = new InMotion[1000];

        // данные о событиях ГЛОНАСС
        public Glonass[] glonass = new Glonass[10000];

        /// <summary>
        /// The log arrays above start as all-null slots and only this object is created eagerly.
        /// </summary>
        public ErrorCodesInfo ErrorsInfo = new ErrorCodesInfo();

        //функция загрузки параметров из  файла
        public virtual bool loadFromXML(XmlDocument xml)
        {
            // The base reports that nothing was loaded. Derived indicators override this.
            return false;
        }

        //функция сохранения параметров в файл
        public virtual XmlDocument saveToXML()
        {
            // The base returns an empty document with no root element.
            return new XmlDocument();
        }

        //функция запроса текущих показаний
        public virtual bool getFuel()
        {
            // In this family true means failure, so the base reports a failed read until
            // overridden.
            return true;
        }

        //функция запроса настроек
        public virtual bool GetSettings()
        {
            // Here too true means failure.
            return true;
        }

        //функция сохранения настроек
        public virtual bool SaveSettings()
        {
            // Here too true means failure.
            return true;
        }

        //сохранение настроек по умолчанию
        public virtual bool saveDefaultSettings()
        {
            // The base writes nothing and still reports success.
            return true;
        }

        //сохранение серийного номера
        public virtual bool saveSerialNumber(int number)
        {
            // Only KAR_FLI_AFD stores a serial number; the base saves nothing.
            return false;
        }

        //очистка таблицы калибровки
        public void ClearCalTable(ref int[,] table)
        {
            Array.Clear(table, 0, table.Length);
        }

        //функция проверки таблицы калибровки
        public virtual checkCellTableResult checkCalCellValue(string input, string output)
        {
            // The base result has haveError false and a null errorText.
            return new checkCellTableResult();
        }
    }

    //Информация о кодах ошибок
    public class ErrorCodesInfo
    {
    }
}
