/*
 * Describes a check of a shift, mostly as strings and integers. The long constructor fills twenty
 * fields and parses the amount from text, while the parameterless one leaves everything to
 * setters.
 */
using System.Globalization;

namespace Expert.Kassa.Types
{
    /// <summary>
    /// Чек смены. ColorRow 1 - чек с сервера, 2 - чек только в локальной БД
    /// </summary>
    public class CashCheck
    {
        public int Id { get; set; }
        public string Created_at { get; set; }
        public string Updated_at { get; set; }
        public string Date_check { get; set; }
        public string Account_code { get; set; }
        public string Payer_address { get; set; }
        public string Payer { get; set; }
        public int Check_number { get; set; }
        public decimal Amount { get; set; }
        public int Check_type { get; set; }
        public string Rn_kkt { get; set; }
        public string Fn { get; set; }
        public string Fd { get; set; }
        public string Fp { get; set; }
        public string Inn { get; set; }
        public User User { get; set; }
        /// <summary>
        /// Cashshift holds the shift id as a long.
        /// </summary>
        public long Cashshift { get; set; }
        public string Description { get; set; }
        public string Type_payment { get; set; }
        public string Apartment_type { get; set; }
        /// <summary>
        /// These are nullable, so a check without an account or method keeps null rather than zero.
        /// </summary>
        public long? Account_id { get; set; }
        public int? Method { get; set; }
        public string Return_check { get; set; }
        public long Payment_id { get; set; }
        public long Payment_type { get; set; }
        /// <summary>
        /// Defaults to 1, so checks built by either constructor count as server checks until
        /// ColorRow is set to 2.
        /// </summary>
        public int ColorRow { get; set; } = 1;

        public CashCheck() { }

        /// <summary>
        /// Leaves Account_id, Method and Return_check null, and Payment_id and Payment_type zero.
        /// </summary>
        public CashCheck(int id, string created_at, string updated_at, string date_check, string account_code, string payer_address, string payer,
            int check_number, string amount, int check_type, string rn_kkt, string fn, string fd, string fp, string inn, User user,
            long cashshift, string description, string type_payment, string apartment_type)
        {
            Id = id;
            Created_at = created_at;
            Updated_at = updated_at;
            Date_check = date_check;
            Account_code = account_code;
            Payer_address = payer_address;
            Payer = payer;
            Check_number = check_number;
            // Invariant culture reads a dot as the decimal point on any machine, so "150.75" gives
            // 150.75; a null amount throws ArgumentNullException.
            Amount = decimal.Parse(amount, CultureInfo.InvariantCulture);
            Check_type = check_type;
            Rn_kkt = rn_kkt;
            Fn = fn;
            Fd = fd;
            Fp = fp;
            Inn = inn;
            User = user;
            Cashshift = cashshift;
            Description = description;
            Type_payment = type_payment;
            Apartment_type = apartment_type;
        }
    }
}
