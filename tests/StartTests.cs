/*
 * Runs Program.Main with console output captured, then checks the printed round for the workshop's
 * placement, its stock and a load. The real console writer is restored in finally even if Main
 * throws.
 */
using System;
using System.IO;
using Xunit;
using ZalneLia.Example;

namespace ZalneLia.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheExampleRoundRunsToItsEnd()
        {
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                Program.Main();
            }
            finally
            {
                Console.SetOut(console);
            }

            string text = output.ToString();
            Assert.Contains("Workshop Built at cell (7, 7)", text);
            Assert.Contains("Workshop stock: 0 Wood, 2 Plank", text);
            Assert.Contains("== Loaded", text);
        }
    }
}
