/*
 * Keeps the application-wide cash utility, the cash settings and the cash tab header as static
 * properties that any code can read or replace. Each setter stores the value as given without
 * checks, and each getter returns null until something assigns it.
 */
using System.Timers;
using Expert.Kassa.Types;
using Expert.Kassa.Util;
using KKMlib;
using System.Windows;
using Expert.Kassa.Services;

namespace Expert.Kassa.Services
{
    public static class CashService
    {
        static string cashTabHeader;
        static ICashUtil cashUtil;

        static Expert.Kassa.Types.DataKassaSettings kassaSettings;


        public static ICashUtil CashUtil
        {
            get
            {
                return cashUtil;
            }
            set
            {
                cashUtil=value;
            }
        }



        public static DataKassaSettings KassaSettings
        {
            get
            {
                return kassaSettings;
            }
            set
            {
                kassaSettings=value;
            }
        }

        public static string CashTabHeader
        {
            get
            {
                return cashTabHeader;
            }
            set{
               cashTabHeader=value;
            }
        }
    }
}
