/*
 * Adds BB years, months, days or hours to the current local time; any other Units text, including
 * lowercase, returns the current time unchanged.
 */
using System;

namespace BravaTro
{
    public class BestBefore
    {
        
		public static DateTime Compute(int BB, string Units){
			DateTime rezDT = DateTime.Now;
			switch (Units) {
			case "YEAR": rezDT = DateTime.Now.AddYears (BB);
				break;
			case "MONTH": rezDT = DateTime.Now.AddMonths (BB);
				break;
			case "DAY": rezDT = DateTime.Now.AddDays (BB);
				break;
			case "HOUR": rezDT = DateTime.Now.AddHours (BB);
				break;
			}
			return rezDT;
		}
    }
}
