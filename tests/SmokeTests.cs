using DAL;
using Xunit;

namespace Tests
{
    public class SmokeTests
    {
        [Fact]
        public void CreatesSchema()
        {
            new SQLiteDBCreateService().CreateTables();
        }
    }
}
