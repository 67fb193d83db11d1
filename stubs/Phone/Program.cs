// Phone host stand-in (the phone, its OS and the Xamarin.Forms renderers), not a real platform:
// the console around PhoneHost.
//
// Usage:
//   dotnet run --project stubs/Phone -- [--data DIR] [--portal URL]
//     --data DIR     the app's data folder (FileSystem.AppDataDirectory, preferences.json,
//                    appcenter.log, AppData.db); default ~/.docscanner-phone
//     --portal URL   stored as the app setting "BaseUrl" before the app starts (e.g. the portal
//                    stand-in: http://127.0.0.1:5080)
//
// The screen is printed after each command: the page title, tabs, toolbar items, search box and the
// visible elements, each with a number [N], then any open alert / action sheet / prompt. Type
// commands on those numbers, one a line: tap N, type N TEXT, pick N ITEM, date N yyyy-MM-dd, check N,
// select N K, tab N, back, pull, search TEXT, choose N, answer [BUTTON|TEXT], expand N, open N,
// link N, files PATH..., net on|off, go ROUTE, wait MS, screen, help, quit.
// Lines the phone prints by itself ("opened …", "shared …", App Center reports, errors) appear as
// they happen.
using System;
using System.Text;

namespace Phone
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = null;
            string portal = null;
            for (var i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--data" when i + 1 < args.Length:
                        data = args[++i];
                        break;
                    case "--portal" when i + 1 < args.Length:
                        portal = args[++i];
                        break;
                    case "-h":
                    case "--help":
                        Console.WriteLine("usage: Phone [--data DIR] [--portal URL]\n\n" + PhoneHost.CommandHelp);
                        return 0;
                    default:
                        Console.Error.WriteLine("unknown option: " + args[i] + " (use --help)");
                        return 2;
                }
            }

            Console.OutputEncoding = Encoding.UTF8;
            using (var phone = PhoneHost.Start(data, portal, Console.WriteLine))
            {
                Console.Write(phone.LastScreen?.Text);
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    var screen = phone.Do(line);
                    if (phone.QuitRequested)
                        break;
                    Console.WriteLine();
                    Console.Write(screen);
                }
            }
            return 0;
        }
    }
}
