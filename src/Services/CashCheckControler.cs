/*
 * Holds the current cash list and its checks as static state shared by the whole application.
 * CurrentCashBoxID, CurrentCashDataClose and CurrentCashCheckID read through cashList, so CashList
 * must be assigned first, or each of them throws NullReferenceException.
 */
using Expert.Kassa.Types;
using System;
using System.Collections.Generic;

namespace Expert.Kassa.Services
{
    internal static class CashCheckControler
    {
        static List<CashCheck> currentCashCheck;
        static Expert.Kassa.Types.CashList cashList;

        public static Expert.Kassa.Types.CashList CashList
        {
            get
            {
                return cashList;
            }
            set
            {
                cashList = value;
            }
        }
        /// <summary>
        /// A list whose Cashbox is null also throws here.
        /// </summary>
        public static int CurrentCashBoxID
        {
            get
            {
               return cashList.Cashbox.Id;
            }

        }
        public static DateTime? CurrentCashDataClose
        {
            get
            {
                return cashList.Finish_date;
            }

        }
        public static int CurrentCashCheckID
        {
            get
            {
                return cashList.Id;
            }

        }
        /// <summary>
        /// Stays null until assigned, and the setter stores the caller's list reference as given.
        /// </summary>
        public static List<CashCheck> CurrentCashCheck
        {
            get
            {
                return currentCashCheck;
            }
            set
            {
                currentCashCheck=value;
            }
        }

        
    }
}
