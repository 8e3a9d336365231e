// The console program that stands in for STAmina's Android host: it starts the app and reads commands from stdin.
using System;
using System.Threading.Tasks;

namespace STAmina.ConsoleHost
{
    public static class Program
    {
        public static async Task Main()
        {
            var host = await HostSetup.Start(Console.In, Console.Out);
            Console.WriteLine("Type a command, <Property>=<value>, a method, back, menu [n], show or quit.");
            await host.Run();
        }
    }
}
