// The start, standing in for the Parus 8 Online host: prints the module, its scripts and APPLICATION's main menu,
// and runs the sequence of MENU_ITEM, if given.
using ClientModels.Main.Menus;
using ClientModelsPrivate.Main.Menus;
using Common.Trees;
using ExtensionModules.Interfaces;
using ExtensionModules.Interfaces.Extensions;
using FlowControl.Core;
using Models.Shared.Menus;
using Parus.Common.Context;
using Parus.Common.Context.Providers;
using Parus.Database.Specialized;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

// Prints the module's name and author, then each registered script with the path it maps to under
// src and whether that file exists, then the main menu built for the application in the first
// argument. With a second argument it clicks that menu item as a user of company 1 and prints
// every command the client would get. It returns 1 with the message on standard error if the click
// throws, else 0. At least one argument is required: with none, reading args[0] throws before any
// menu is printed.
ExtensionModuleBase module = new BalanceMainMenuHandler.Module();
Console.WriteLine($"{module.ModuleName}, {module.AuthorInfo}");
foreach (var script in module.Hooks.OfType<SystemScriptResourcesHook>().SelectMany(h => h.Scripts()))
    Console.WriteLine($"{script} = {Host.MapPath(script)}: {(File.Exists(Host.MapPath(script)) ? "found" : "missing")}");
Print(Host.BuildMainMenu(module, args[0]).Root, 0);
if (args.Length < 2)
    return 0;
// NextInt64(1, long.MaxValue) excludes its upper bound, so the session ident lies between 1 and
// long.MaxValue - 1.
var session = new ParusSessionContext(1, "Org1", Environment.UserName, Random.Shared.NextInt64(1, long.MaxValue));
// Order matters: GetService returns the first service of a matching type.
var host = new Host(new ParusSessionContextProvider(session), new ContextualParusDatabaseFactoryProvider());
try
{
    // Throws InvalidOperationException when no builder hook knows the name, as well as whatever
    // the activities throw.
    host.Click(module, args[1]);
}
catch (Exception e)
{
    Console.Error.WriteLine(e.Message);
    return 1;
}
foreach (var (command, parameters) in host.ClientCommands)
    Console.WriteLine($"{command}: {string.Join(", ", parameters.Select(p => $"{p.Key} = {p.Value}"))}");
return 0;

// The root is not printed; its children start at depth 0, and each level is indented by four more
// spaces. Any item that is not a MainMenuItem fails the cast.
static void Print(Node<IMainMenuItem> node, int depth)
{
    foreach (var child in node.Children)
    {
        var item = (MainMenuItem)child.Value;
        Console.WriteLine(new string(' ', depth * 4) + (item.IsSeparator ? "--------" : $"{item.Caption} {item.Name}"));
        Print(child, depth + 1);
    }
}

// The host, with its services and the commands sent to the client.
public class Host : IContext
{
    private readonly object[] _services;

    public Host(params object[] services)
    {
        _services = services;
    }

    public List<(string Command, IDictionary<string, object> Parameters)> ClientCommands { get; } = new List<(string, IDictionary<string, object>)>();

    /// <summary>
    /// With no matching service, First throws InvalidOperationException rather than returning null.
    /// </summary>
    public object GetService(Type serviceType) => _services.First(serviceType.IsInstanceOfType);

    /// <summary>
    /// Commands are kept in the order they are sent, which is the order in which the activities
    /// run.
    /// </summary>
    public void SendToClient(string command, IDictionary<string, object> parameters) => ClientCommands.Add((command, parameters));

    // ~/ is src/ of the repository.
    public static string MapPath(string path) => Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../src", path.Substring(2)));

    /// <summary>
    /// Starts from three fixed root items. Then every processor hook whose Application equals the
    /// argument (an exact, case-sensitive match) runs in hook order, each getting the previous
    /// hook's result. For an unknown application the three roots come back with no children.
    /// </summary>
    public static IMainMenu BuildMainMenu(ExtensionModuleBase module, string application)
    {
        IMainMenu mainMenu = new MainMenu();
        foreach (var (name, caption) in new[] { ("{EA4C0940-7381-4D02-BAC5-AA567EAAD93A}", "Отчеты"),
            ("{BA073333-DFBC-4BA3-8EA7-172F3F6B4FEE}", "Отчеты учреждения"), ("{1A5BD3EF-36FA-4586-8038-ED2792F0D194}", "Отчетность онлайн") })
            mainMenu.Root.Children.Add(new MainMenuItemNode { Value = new MainMenuItem { Name = name, Caption = caption } });
        foreach (var hook in module.Hooks.OfType<MainMenuProcessorHook>().Where(h => h.Application == application))
            mainMenu = hook.Process(mainMenu);
        return mainMenu;
    }

    /// <summary>
    /// The first hook holding the name wins. Its builder is called anew on each click, and the
    /// Sequence it returns runs with this host as the context.
    /// </summary>
    public void Click(ExtensionModuleBase module, string menuItemName) =>
        module.Hooks.OfType<MainMenuItemBuilderHook>().First(h => h.Builders.ContainsKey(menuItemName)).Builders[menuItemName]().Execute(this);
}
