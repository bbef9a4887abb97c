/*
 * Entity Framework context for the DefaultConnection connection string with Cheque and
 * SimplePayment sets; its null initializer leaves the existing database schema untouched.
 */
using Expert.Kassa.Types;
using System.Data.Entity;

namespace Expert.Kassa.Model
{
    internal class ApplicationContext : DbContext
    {
        public ApplicationContext()
            : base("DefaultConnection")
        {
            Database.SetInitializer<ApplicationContext>(null);
        }

        public DbSet<Cheque> Cheques { get; set; }
        public DbSet<SimplePayment> SimplePayments { get; set; }
    }
}
