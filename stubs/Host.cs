// Stand-in for the Parus 8 Online host's types that the module uses: menu models, module base and hooks, flow control
// (a sequence of activities run in a context of the host's services and client), the link activity, the session.
using ClientModels.Main.Menus;
using Common.Trees;
using FlowControl.Builder.Elements;
using FlowControl.Core;
using Models.Shared.Menus;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Common.Trees
{
    public class Node<T>
    {
        public T Value { get; set; }

        public IList<Node<T>> Children { get; } = new List<Node<T>>();
    }
}

namespace ModelsShared.Common.Menus
{
    public interface IMenuItem
    {
        string Name { get; }
    }
}

namespace Models.Shared.Menus
{
    public interface IMainMenuItem : ModelsShared.Common.Menus.IMenuItem
    {
    }
}

namespace ClientModels.Main.Menus
{
    public interface IMainMenu
    {
        Node<IMainMenuItem> Root { get; }
    }
}

namespace ClientModelsPrivate.Main.Menus
{
    public class MainMenu : IMainMenu
    {
        public Node<IMainMenuItem> Root { get; } = new MainMenuItemNode();
    }

    public class MainMenuItemNode : Node<IMainMenuItem>
    {
    }

    public class MainMenuItem : IMainMenuItem
    {
        public string Name { get; set; }

        public string Caption { get; set; }

        public bool IsSeparator { get; set; }
    }
}

namespace ExtensionModules.Interfaces
{
    public interface IHook
    {
    }

    public abstract class ExtensionModuleBase
    {
        public abstract string ModuleName { get; }

        public abstract string AuthorInfo { get; }

        public abstract IList<IHook> Hooks { get; }
    }
}

namespace ExtensionModules.Interfaces.Extensions
{
    public record SystemScriptResourcesHook(Func<string[]> Scripts) : IHook
    {
        public static SystemScriptResourcesHook Make(Func<string[]> scripts) => new(scripts);
    }

    public record MainMenuProcessorHook(string Application, Func<IMainMenu, IMainMenu> Process) : IHook
    {
        public static MainMenuProcessorHook Make(string application, Func<IMainMenu, IMainMenu> process) => new(application, process);
    }

    public record MainMenuItemBuilderHook(IDictionary<string, Func<Sequence>> Builders) : IHook
    {
        public static MainMenuItemBuilderHook Make(IDictionary<string, Func<Sequence>> builders) => new(builders);
    }
}

namespace FlowControl.Core
{
    public interface IContext : IServiceProvider
    {
        void SendToClient(string command, IDictionary<string, object> parameters);
    }

    public abstract class Activity
    {
        public void Execute(IContext context) => InternalExecute(context);

        protected abstract void InternalExecute(IContext context);
    }
}

namespace FlowControl.Builder.Elements
{
    public class Sequence
    {
        private readonly List<(Type Type, object Parameters)> _activities = new List<(Type, object)>();

        public Sequence Add<T>(object parameters) where T : Activity
        {
            _activities.Add((typeof(T), parameters));
            return this;
        }

        // The constructor's arguments come by name from the parameters, else from the services.
        public void Execute(IContext context)
        {
            foreach (var (type, parameters) in _activities)
            {
                var constructor = type.GetConstructors().Single();
                var arguments = constructor.GetParameters()
                    .Select(p => parameters.GetType().GetProperty(p.Name)?.GetValue(parameters) ?? context.GetService(p.ParameterType));
                ((Activity)constructor.Invoke(arguments.ToArray())).Execute(context);
            }
        }
    }
}

namespace ParusClient.Activities
{
    public class OpenExternalLinkActivity(string caption, string url) : Activity
    {
        protected override void InternalExecute(IContext context) => context.SendToClient("OpenExternalLink", CreateClientParameters(context));

        protected virtual IDictionary<string, object> CreateClientParameters(IContext context) =>
            new Dictionary<string, object> { ["Caption"] = caption, ["Url"] = url };
    }
}

namespace Parus.Common.Context
{
    public interface IParusSessionContext
    {
        long CompanyIdent { get; }

        string CompanyName { get; }

        string UserName { get; }

        long SessionIdent { get; }
    }

    public record ParusSessionContext(long CompanyIdent, string CompanyName, string UserName, long SessionIdent) : IParusSessionContext;
}

namespace Parus.Common.Context.Providers
{
    public interface IParusSessionContextProvider
    {
        IParusSessionContext ParusSessionContext { get; }
    }

    public record ParusSessionContextProvider(IParusSessionContext ParusSessionContext) : IParusSessionContextProvider;
}
