/*
 * Limits the current process to its first maxCpu logical processors by building a mask of maxCpu
 * one-bits, and returns the mask read back from the process as binary text padded to at least
 * eight digits.
 */
using System;
using System.Diagnostics;

namespace quaravan.ToolBox.Misc
{
    public class ProcessorAffinity
    {
        public static string SetProcessorAffinity(int maxCpu)
        {
            if (maxCpu > Environment.ProcessorCount)
            {
                maxCpu = Environment.ProcessorCount;
            }
            string bin = string.Empty;
            // Values above ProcessorCount are capped first; maxCpu 3 gives "111", mask 7,
            // processors 0 to 2, returned as "00000111".
            for (int i = 0; i < maxCpu; i++)
            {
                bin += 1.ToString();
            }

            Process proc = Process.GetCurrentProcess();
            var affinity = (long)proc.ProcessorAffinity;
            affinity = Convert.ToInt64(bin, 2);
            proc.ProcessorAffinity = new IntPtr(affinity);
            return Convert.ToString((long)proc.ProcessorAffinity, 2).PadLeft(8, '0');
        }
    }
}
