using System;
using System.Collections.Generic;
using System.Reflection;

namespace quameVik.CoreFoundation.Example
{
    /// <summary>
    /// Reads this machine once, logging to the first argument (computer.log when there is none),
    /// and prints each property as "Name: value".
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (ComputerInfor info = new ComputerInfor(args.Length > 0 ? args[0] : "computer.log"))
            {
                foreach (PropertyInfo property in typeof(ComputerInfor).GetProperties())
                {
                    object value = property.GetValue(info);
                    Console.WriteLine(property.Name + ": " + (value is List<string> list ? string.Join(", ", list) : value));
                }
            }
        }
    }
}
