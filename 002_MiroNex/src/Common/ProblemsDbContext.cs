using MiroNex.ProblemsDetector;
using Microsoft.EntityFrameworkCore;

namespace MiroNex.Common
{
	public class ProblemsDbContext : DbContext
	{
		public DbSet<Problem> Problems { get; set; }
		protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
			=> optionsBuilder.UseSqlite("Filename=MiroNexJournal.db");
	}
}
