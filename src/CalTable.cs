/*
 * Holds up to two calibration tables, one per sensor channel, each mapping raw sensor values in x
 * to volumes in y. loadOmnicommLLSMonitorXML reads the rows of sensor 0 and sensor 1 from an XML
 * document into temporary arrays. It passes each array to optimize, which shrinks the table to the
 * length fixed by the constructor by repeatedly dropping interior points. The constructor must run
 * first, because optimize uses the length of x[channel] as its target row count.
 */
using System;
using System.Xml;
using System.Linq;

public class checkCellTableResult{
    public bool haveError = false;
    public string errorText = "";

}

public class CalTable
{
    public int[][] x; // значение датчика
    public int[][] y; // объём
    public int[] SourceRowsCount = new int[2]; // количество строк в тарировочной таблице
    public int CalTablesCount = 0; // количество тарировочных таблиц
    public int[] Accuracy = new int[2]; // погрешность тарировки при оптимизации таблицы
    public CalTable(int MaxRows)
    {
        x = new int[2][] { new int[MaxRows], new int[MaxRows] };
        y = new int[2][] { new int[MaxRows], new int[MaxRows] };
    }

    /// <summary>
    /// Removes one interior row per call and recurses until x1 has exactly the table length. x1 and
    /// y1 are replaced through ref with the shortened arrays. Accuracy ends as the deviation of the
    /// last row removed, not the largest one.
    /// </summary>
    public bool optimize(int channel, ref int[] x1, ref int[] y1)
    {
        int del_index;
        // Already short enough: copied into the fixed table, trailing slots cleared to zero, and
        // no row removed, so Accuracy is 0.
        if (x[channel].Length >= x1.Length)
        {
            Array.Clear(x[channel], 0, x[channel].Length);
            Array.Clear(y[channel], 0, y[channel].Length);
            Accuracy[channel] = 0;
            Array.Copy(x1, 0, x[channel], 0, x1.Length);
            Array.Copy(y1, 0, y[channel], 0, y1.Length);
            return true;
            
        }

        del_index = -1;
        int current_min = Int32.MaxValue;

        // For each interior row n+1, fits a straight line through its two neighbours and measures
        // how far the row lies off it; strict < keeps the first row on a tie. Example:
        // (0,0),(10,12),(20,20) gives a=1, b=0, calc_val=10, deviation 2.
        for (int n = 0;n < x1.Length-2;n++)
        {
            double a = (double)(y1[n + 2] - y1[n]) / (x1[n + 2] - x1[n]);
            double b = y1[n] - a * x1[n];
            int calc_val = (int)(a * x1[n + 1] + b);
            if (Math.Abs(y1[n + 1] - calc_val) < current_min)
            {
                current_min = Math.Abs(y1[n + 1] - calc_val);
                del_index = n + 1;
            }
        }

        x1 = x1.Where( (val,idx) => !(idx == del_index)).ToArray();
        y1 = y1.Where( (val,idx) => !(idx == del_index)).ToArray();


        if (x[channel].Length == x1.Length)
        {
            // Arrays are assigned by reference here, so the channel table and the caller's x1
            // become the same array.
            x[channel] = x1;
            y[channel] = y1;
            Accuracy[channel] = current_min;
            return true;
        }
        return this.optimize(channel, ref x1, ref y1);

    }

    /// <summary>
    /// Returns the result of the last sensor table optimized, or false when no sensor 0 or 1 is
    /// found. A sensor number seen twice is counted twice, and its later table overwrites the
    /// earlier one.
    /// </summary>
    public bool loadOmnicommLLSMonitorXML(XmlDocument xml)
    {
        bool result = false;
        CalTablesCount = 0;
        for (int i = 0;i < xml.ChildNodes.Count; i++)
        {
            if (xml.ChildNodes[i].Name == "tns:vehicle")
            {
                XmlNode vehicleNode = xml.ChildNodes[i];
                for (int j = 0; j < vehicleNode.ChildNodes.Count; j ++)
                {
                    XmlNode CalTableNode = vehicleNode.ChildNodes[j];

                    if ((CalTableNode.Name == "sensor") && (CalTableNode.Attributes["number"].Value == "0"))
                    {
                        CalTablesCount += 1;
                        int[] x_temp = new int[1000];
                        int[] y_temp = new int[1000];

                        int calTableIndex = 0;
                        for (int k = 0; k < CalTableNode.ChildNodes.Count; k++)
                        {
                            XmlNode row = CalTableNode.ChildNodes[k];
                            if (row.Name != "value")
                                continue;

                            // Rows past the 1000th are skipped so the fixed 1000-slot buffer is
                            // never overrun.
                            if (calTableIndex > 999) continue;

                            x_temp[calTableIndex] = Convert.ToInt32(row.Attributes["code"].Value);
                            // Integer division drops the last digit, so 1234 becomes 123.
                            y_temp[calTableIndex] = Convert.ToInt32(row.InnerText) / 10;
                            calTableIndex += 1;
                        }

                        // Trims the unused tail so optimize sees only the rows actually read.
                        x_temp = x_temp.Where( (val,idx) => idx < calTableIndex ).ToArray();
                        y_temp = y_temp.Where( (val,idx) => idx < calTableIndex ).ToArray();

                        result = this.optimize(0, ref x_temp, ref y_temp);
                        // Records the row count as read, before optimization.
                        SourceRowsCount[0] = calTableIndex;

                    }

                    if ((CalTableNode.Name == "sensor") && (CalTableNode.Attributes["number"].Value == "1"))
                    {
                        CalTablesCount += 1;
                        int[] x_temp = new int[1000];
                        int[] y_temp = new int[1000];

                        int calTableIndex = 0;
                        for (int k = 0; k < CalTableNode.ChildNodes.Count; k++)
                        {
                            XmlNode row = CalTableNode.ChildNodes[k];
                            if (row.Name != "value")
                                continue;

                            if (calTableIndex > 999) continue;

                            x_temp[calTableIndex] = Convert.ToInt32(row.Attributes["code"].Value);
                            y_temp[calTableIndex] = Convert.ToInt32(row.InnerText) / 10;
                            calTableIndex += 1;
                        }

                        x_temp = x_temp.Where( (val,idx) => idx < calTableIndex ).ToArray();
                        y_temp = y_temp.Where( (val,idx) => idx < calTableIndex ).ToArray();

                        result = this.optimize(1, ref x_temp, ref y_temp);
                        SourceRowsCount[1] = calTableIndex;

                    }

                }
            }
        }
        return result;
    }
}
