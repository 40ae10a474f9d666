// The server's part: loads the WelbetoToolbox modules beside this program, starts them through the Eco
// stand-in, and reads what players and admins do from standard input, one line at a time (see README.md).
using System.Reflection;
using Eco.Core.Plugins;
using Eco.Shared.IoC;
using EcoServer;
using NLog;
using NLog.Targets;

var config = new NLog.Config.LoggingConfiguration();
config.AddRuleForAllLevels(new FileTarget("file") { FileName = Path.Combine(Directory.GetCurrentDirectory(), "Logs", "WelbetoToolbox.log"), Layout = "${longdate} ${level:uppercase=true} ${message}" });
LogManager.Configuration = config;

ServiceHolder<TimeProvider>.Obj = Lines.Clock;
foreach (var dll in Directory.GetFiles(AppContext.BaseDirectory, "Eco.Welbeto.*.dll")) Assembly.LoadFrom(dll);
PluginManager.Start();
Lines.StartClock();

string line;
while ((line = Console.ReadLine()) != null) Lines.Run(line);
LogManager.Shutdown();
