/*
 * Writes an Error entry with GUID text, then checks that the last line of log.txt beside the test
 * binary has the timestamp and type prefix and ends with that text.
 */
namespace GardaNia.Tests
{
    public class LogTests
    {
        [Fact]
        public void Write_appends_a_timestamped_line_to_the_log_beside_the_program()
        {
            string text = "Testeintrag " + Guid.NewGuid();

            Log.Write(Log.MessageType.Error, text);

            string line = File.ReadLines(Path.Combine(AppContext.BaseDirectory, "log.txt")).Last();
            Assert.Matches(@"^\d{4}-\d{2}-\d{2} \d{2}:\d{2}:\d{2} \[Error\] Testeintrag ", line);
            Assert.EndsWith(text, line);
        }
    }
}
