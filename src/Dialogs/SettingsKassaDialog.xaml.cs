/*
 * Edits one cashbox's device settings in a dialog. The constructor loads the cashbox list from
 * MelviNia using a token from WebTokensWorker and, when it is given existing settings, fills the
 * controls from them. Choosing a device type resets the port fields and swaps the baud-rate list.
 * The OK handler validates in this order: cashbox chosen, type given, CheckField, numeric parsing,
 * then the e-mail rule. It then builds a KKMDevice and passes it to SaveKassaSattings or
 * UpdateKassaSattings, and turns their result into DialogResult.
 */
using System;
using System.Windows;
using Expert.Kassa.Services;
using Expert.Kassa.Types;

namespace Expert.Kassa.Dialogs
{
    public partial class SettingsKassaDialog : IDisposable
    {
        /// <summary>
        /// Settings being edited. Null means the dialog creates new settings, and OkButton_Click
        /// checks this to choose between create and update.
        /// </summary>
        private ListKassaSettings kassaSetting;

        /// <summary>
        /// With a null argument the controls keep their XAML defaults. If GetKassaList returns
        /// null, the cashbox combo stays empty and OK then reports that no cashbox is chosen.
        /// </summary>
        public SettingsKassaDialog(ListKassaSettings kassaSetting = null)
        {
            InitializeComponent();

            var dataKassa = MelviNia.GetKassaList(WebTokensWorker.CheckToken());
            if (dataKassa != null)
            {
                kassaNameCombo.ItemsSource = dataKassa.Data;
            }

            this.kassaSetting = kassaSetting;

            if (this.kassaSetting != null)
            {
                int index = 0;
                if (dataKassa != null)
                {
                    // If several cashboxes share the matching Id, the loop keeps going and the
                    // last one ends up selected. With no match, this loop selects nothing.
                    foreach (var cs in dataKassa.Data)
                    {
                        // The combo is bound to dataKassa.Data in this same order, so the running
                        // index matches the item's position in the combo.
                        if (cs.Id == this.kassaSetting.Setting.Cashbox)
                        {
                            kassaNameCombo.SelectedIndex = index;
                        }
                        index++;
                    }
                }
                // The type is applied before the port fields because a change of type selection
                // runs typeKKMCombo_SelectionChanged. That handler empties those fields and
                // reloads the baud list, so they must be filled afterwards.
                typeKKMCombo.Text = this.kassaSetting.Setting.Type_kkm;
                modelKKMCombo.Text = this.kassaSetting.Setting.Model_kkm;
                serialNumberTextBox.Text = this.kassaSetting.Setting.Serial_number;
                // Numeric settings are shown as text, and OkButton_Click parses them back with
                // Convert.ToInt32.
                baudRateCombo.Text = this.kassaSetting.Setting.Port_speed.ToString();
                comNumberBox.Text = this.kassaSetting.Setting.Port_number.ToString();
                waitFRBeforeSavingBox.Text = this.kassaSetting.Setting.Delay_save_payment.ToString();
                waitFRBeforeGetPropBox.Text = this.kassaSetting.Setting.Delay_get_check.ToString();
                checkSizeStringBox.Text = this.kassaSetting.Setting.Check_size_string.ToString();
                orgNameInCheckCb.IsChecked = this.kassaSetting.Setting.Print_org_name;
                printCheckCB.IsChecked = this.kassaSetting.Setting.Print_check;
                emailTextBox.Text = this.kassaSetting.Setting.Email_for_check;
                verDraverAtolChB.IsChecked = this.kassaSetting.Setting.Driver_atol_gt_10;
            }
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Index 0 and index 1 each empty the port and delay fields and load their own baud list.
        /// Index 0 also disables the model combo and the driver checkbox and empties the model
        /// text, while index 1 enables them. Any other index, such as -1 with nothing selected,
        /// only drops the baud list.
        /// </summary>
        private void typeKKMCombo_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (typeKKMCombo.SelectedIndex == 0)
            {
                modelKKMCombo.IsEnabled = false;
                printCheckCB.IsEnabled = true;
                emailTextBox.IsEnabled = true;
                labelEmail.IsEnabled = true;
                verDraverAtolChB.IsEnabled = false;
                modelKKMCombo.Text = "";
                baudRateCombo.ItemsSource = null;
                baudRateCombo.Text = "";
                comNumberBox.Text = "";
                waitFRBeforeSavingBox.Text = "";
                waitFRBeforeGetPropBox.Text = "";
                checkSizeStringBox.Text = "";
                // Seven rates for this type; index 1 adds 1200 and 14400, for nine.
                object[] items = new object[]{2400, 4800, 9600 , 19200, 38400, 57600, 115200};
                baudRateCombo.ItemsSource = items;

            }
            else if (typeKKMCombo.SelectedIndex == 1)
            {
                modelKKMCombo.IsEnabled = true;
                printCheckCB.IsEnabled = true;
                emailTextBox.IsEnabled = true;
                labelEmail.IsEnabled = true;
                verDraverAtolChB.IsEnabled = true;
                baudRateCombo.ItemsSource = null;
                baudRateCombo.Text = "";
                comNumberBox.Text = "";
                waitFRBeforeSavingBox.Text = "";
                waitFRBeforeGetPropBox.Text = "";
                checkSizeStringBox.Text = "";
                object[] items = new object[] { 1200, 2400, 4800,9600, 14400, 19200, 38400, 57600, 115200 };
                baudRateCombo.ItemsSource = items;
            }
            else
            {
                baudRateCombo.ItemsSource = null;
            }
        }

        /// <summary>
        /// Each failed check shows a message and returns without setting DialogResult, so the
        /// dialog stays open for correction.
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            var kassaName = (Cashbox) kassaNameCombo.SelectedItem;
            if (kassaName != null)
            {
                string typekkm = typeKKMCombo.Text;
                // Only the empty string is rejected here. Any other text passes on as the type
                // name sent to the service.
                if (typekkm == "")
                {
                    MessageBox.Show("Тип ККМ не указан!", "Сообщение!", MessageBoxButton.OK,
                        MessageBoxImage.Asterisk);
                }
                else
                {
                    if (CheckField())
                    {
                        try
                        {
                            // Convert.ToInt32 throws FormatException on empty or non-numeric text,
                            // for example in checkSizeStringBox, which CheckField skips. The catch
                            // below shows it and the dialog stays open. A checked box converts to
                            // 1, and an unchecked or null state converts to 0. Model is sent as
                            // "-" when the type text is "ШТРИХ".
                            var device = new KKMDevice
                            {
                                ManagerPwd = 30,
                                CashPwd = 30,
                                Model = typekkm == "ШТРИХ" ? "-" : modelKKMCombo.Text,
                                SerialNumber = serialNumberTextBox.Text,
                                BaudRate = Convert.ToInt32(baudRateCombo.Text),
                                ComNumber = Convert.ToInt32(comNumberBox.Text),
                                WaitFRBeforeSaving = Convert.ToInt32(waitFRBeforeSavingBox.Text),
                                WaitFRBeforeGetProp = Convert.ToInt32(waitFRBeforeGetPropBox.Text),
                                CheckSizeString = Convert.ToInt32(checkSizeStringBox.Text),
                                OrgNameInCheck = Convert.ToInt32(orgNameInCheckCb.IsChecked),
                                Driver_atol_gt_10 = Convert.ToInt32(verDraverAtolChB.IsChecked),
                                CheckMode = Convert.ToInt32(printCheckCB.IsChecked)
                            };
                            // This runs only after the device is built, so a parse error is
                            // reported before the e-mail rule. A null IsChecked is not equal to
                            // false, so an undetermined box skips the rule.
                            if (printCheckCB.IsChecked == false && emailTextBox.Text == "")
                            {
                                throw new Exception("E-mail обязателен если чек не печатается.");
                            }
                            device.EmailForCheck = emailTextBox.Text;

                            // The same cashbox id and type text go to either call; only the
                            // presence of existing settings decides which one.
                            if (kassaSetting == null)
                            {
                                if (SaveKassaSattings(device, kassaName.Id, typekkm))
                                {
                                    MessageBox.Show("Настройки сохранены!", "Сообщение!", MessageBoxButton.OK,
                                        MessageBoxImage.Asterisk);
                                    // Setting DialogResult closes a dialog opened with ShowDialog
                                    // and hands the value to its caller.
                                    DialogResult = true;
                                }
                                else
                                {
                                    // The save helpers show a service failure, then the dialog
                                    // closes with false.
                                    DialogResult = false;
                                }
                            }
                            else // корректировка
                            {
                                if (UpdateKassaSattings(device, kassaName.Id, typekkm))
                                {
                                    MessageBox.Show("Настройки обновлены!", "Сообщение!", MessageBoxButton.OK,
                                        MessageBoxImage.Asterisk);
                                    DialogResult = true;
                                }
                                else
                                {
                                    DialogResult = false;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("Ошибка сохранения настройки : " + ex.Message, "Ошибка!", MessageBoxButton.OK,
                                MessageBoxImage.Error);
                        }
                    }
                    else
                    {
                        MessageBox.Show("Указаны не все параметры!", "Сообщение!", MessageBoxButton.OK,
                            MessageBoxImage.Asterisk);
                    }
                }
            }
            else
            {
                MessageBox.Show("Касса не выбрана.", "Сообщение!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Shows the failure and returns false instead of throwing when the token check or the
        /// create call fails.
        /// </summary>
        private bool SaveKassaSattings(KKMDevice device, int cashBoxId, string typeKKM)
        {
            try
            {
                string token = WebTokensWorker.CheckToken();
                // A null result counts as failure, and the first entry of
                // MelviNia.Error.Error_list becomes the message shown below.
                if (MelviNia.CreateKassaSettings(device, cashBoxId, typeKKM, token) == null)
                    throw new Exception(MelviNia.Error.Error_list[0]);
                return true;
            }
            catch(Exception ex)
            {
                MessageBox.Show("Ошибка сохранения настройки : " + ex.Message, "Ошибка!", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        /// <summary>
        /// Works like SaveKassaSattings but calls MelviNia.UpdateKassaSettings. It first sets
        /// CashService.CashUtil to null, and that reset stays in place even when the update then
        /// fails.
        /// </summary>
        private bool UpdateKassaSattings(KKMDevice device, int cashBoxId, string typeKKM)
        {
            try
            {
                CashService.CashUtil = null;
                string token = WebTokensWorker.CheckToken();
                if (MelviNia.UpdateKassaSettings(device, cashBoxId, typeKKM, token) == null)
                    throw new Exception(MelviNia.Error.Error_list[0]);
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка сохранения настройки : " + ex.Message, "Ошибка!", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        /// <summary>
        /// Returns false at the first empty field among baud rate, port number, both delays and
        /// serial number. Whitespace counts as filled, and the model and check-size fields are not
        /// checked here.
        /// </summary>
        private bool CheckField()
        {
            if(baudRateCombo.Text == "")
            {
                return false;
            }
            if (comNumberBox.Text == "")
            {
                return false;
            }
            if (waitFRBeforeSavingBox.Text == "")
            {
                return false;
            }
            if (waitFRBeforeGetPropBox.Text == "")
            {
                return false;
            }
            if (serialNumberTextBox.Text == "")
            {
                return false;
            }
            return true;
        }
    }
}
