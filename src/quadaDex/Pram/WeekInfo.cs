/*
 * Holds one week's range as a start and end date.
 */
using System;

namespace quadaDex.Pram
{
    public class WeekInfo
    {
        public DateTime startDate;
        public DateTime endDate;
    }
}
