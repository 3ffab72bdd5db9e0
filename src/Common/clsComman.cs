using System;
using System.Globalization;

namespace Common
{
    /// <summary>
    /// Reads the dates and times that the library hands out back into DateTime values.
    /// </summary>
    public class clsComman
    {
        /// <summary>
        /// Reads a date written dd-MM-yyyy or dd/MM/yyyy. Other text throws.
        /// </summary>
        public DateTime StoreDate(string vDate)
        {
            return DateTime.ParseExact(vDate, new string[] { "dd-MM-yyyy", "dd/MM/yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None);
        }

        /// <summary>
        /// Reads a time written HH:mm or hh:mm tt and returns it on 1900-01-01. Other text throws.
        /// </summary>
        public DateTime StoreTime(string vTime)
        {
            DateTime ldTime = DateTime.ParseExact(vTime, new string[] { "HH:mm", "hh:mm tt" }, CultureInfo.InvariantCulture, DateTimeStyles.None);
            return new DateTime(1900, 1, 1).Add(ldTime.TimeOfDay);
        }
    }
}
