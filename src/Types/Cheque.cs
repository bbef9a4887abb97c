/*
 * A check row of the local Cheques table. The constructor takes every field except Id, Account_id,
 * Method and Return_check, which keep their default values. Unlike CashCheck, it receives Amount
 * already as a decimal and carries a DateUpdate timestamp.
 */
using System;

namespace Expert.Kassa.Types
{
    /// <summary>
    /// Чек, не дошедший до сервера (таблица Cheques локальной БД)
    /// </summary>
    public class Cheque
    {
        public int Id { get; set; }
        public int Check_number { get; set; }
        public decimal Amount { get; set; }
        public int Check_type { get; set; }
        public string Rn_kkt { get; set; }
        public string Fn { get; set; }
        public string Fd { get; set; }
        public string Fp { get; set; }
        public string Inn { get; set; }
        /// <summary>
        /// Cashshift, Payment_id and Payment_type are long, as in CashCheck.
        /// </summary>
        public long Cashshift { get; set; }
        public long Payment_id { get; set; }
        public long Payment_type { get; set; }
        /// <summary>
        /// DateUpdate is taken from the caller's value; nothing here stamps it.
        /// </summary>
        public DateTime DateUpdate { get; set; }
        public string Description { get; set; }
        public string Type_payment { get; set; }
        public string Apartment_type { get; set; }
        /// <summary>
        /// These are nullable, so an absent account or method is stored as null.
        /// </summary>
        public long? Account_id { get; set; }
        public int? Method { get; set; }
        public string Return_check { get; set; }

        public Cheque() { }

        public Cheque(int check_number, decimal amount, int check_type, string rn_kkt, string fn, string fd, string fp, string inn,
            long cashshift, long payment_id, long payment_type, DateTime dateUpdate, string description, string type_payment, string apartment_type)
        {
            Check_number = check_number;
            Amount = amount;
            Check_type = check_type;
            Rn_kkt = rn_kkt;
            Fn = fn;
            Fd = fd;
            Fp = fp;
            Inn = inn;
            Cashshift = cashshift;
            Payment_id = payment_id;
            Payment_type = payment_type;
            DateUpdate = dateUpdate;
            Description = description;
            Type_payment = type_payment;
            Apartment_type = apartment_type;
        }
    }
}
