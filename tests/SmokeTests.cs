using System.Configuration;
using Npgsql;
using Xunit;

public class SmokeTests
{
    [Fact]
    public void Database_answers()
    {
        using (var c = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["db"].ConnectionString))
        {
            c.Open();
            using (var cmd = new NpgsqlCommand("select 'a'::text + 'b'::text", c))
                Assert.Equal("ab", cmd.ExecuteScalar());
        }
    }
}
