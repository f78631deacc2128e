using System.Diagnostics;
using GardaNia.Connectors;

namespace GardaNia.Tests
{
    /// <summary>
    /// Starts the shop service stand-in (stubs/ShopApi) for the tests and stops it after them.
    /// </summary>
    public sealed class ShopApiFixture : IDisposable
    {
        private readonly Process _shopApi;

        public ShopApiFixture()
        {
            string root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "GardaNia.slnx")))
                root = Path.GetDirectoryName(Path.TrimEndingDirectorySeparator(root))!;
            _shopApi = Process.Start(new ProcessStartInfo("dotnet", $"run --project \"{Path.Combine(root, "stubs", "ShopApi")}\"") { UseShellExecute = false })!;

            // Ready once the program's own client gets an answer.
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    new API_Connector().GetWaregroups().GetAwaiter().GetResult();
                    return;
                }
                catch (Exception) when (attempt < 300 && !_shopApi.HasExited)
                {
                    Thread.Sleep(200);
                }
            }
        }

        public void Dispose()
        {
            _shopApi.Kill(true);
        }
    }
}
