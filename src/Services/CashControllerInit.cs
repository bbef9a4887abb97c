/*
 * Prepares the register connection for CashController. Unless a connected CashUtil already exists,
 * it builds a KKMDevice from the cash box settings, makes it the only entry of listKKM, sets
 * Model, and replaces cashUtil with a new CashUtil for the register type, connecting it when
 * connectOnInit is set.
 */
using System;
using Expert.Kassa.Types;
using KKMlib;

namespace Expert.Kassa.Services
{
    public partial class CashController
    {
        /// <summary>
        /// Создает подключение к ККМ по настройкам кассы, если его еще нет или оно разорвано (Disconnect после сбоя)
        /// </summary>
        /// <returns> Признак готовности ККМ </returns>
        private bool InitCashUtil(KassaSettings kassaSettings)
        {
            if (cashUtil != null && cashUtil.IsConnected)
            {
                return true;
            }
            // Boolean settings become 0 or 1 through Convert.ToInt32.
            KKMDevice device = new KKMDevice
            {
                CashPwd = cashPwd,
                ManagerPwd = managerPwd,
                Model = kassaSettings.Model_kkm,
                SerialNumber = kassaSettings.Serial_number,
                BaudRate = kassaSettings.Port_speed,
                ComNumber = kassaSettings.Port_number,
                WaitFRBeforeSaving = kassaSettings.Delay_save_payment,
                WaitFRBeforeGetProp = kassaSettings.Delay_get_check,
                CheckSizeString = kassaSettings.Check_size_string,
                OrgNameInCheck = Convert.ToInt32(kassaSettings.Print_org_name),
                CheckMode = Convert.ToInt32(kassaSettings.Print_check),
                Driver_atol_gt_10 = Convert.ToInt32(kassaSettings.Driver_atol_gt_10),
                EmailForCheck = kassaSettings.Email_for_check
            };
            listKKM.Clear();
            listKKM.Add(device);
            Model = device.Model;

            CashUtil util = new CashUtil(kassaSettings.Type_kkm);
            // The util is stored before connecting, so the next call checks IsConnected on it even
            // after a failed Connect.
            cashUtil = util;
            // Without connectOnInit it reports ready without connecting.
            return !connectOnInit || util.Connect(device.SerialNumber, device.ComNumber, device.BaudRate, device.CashPwd);
        }
    }
}
