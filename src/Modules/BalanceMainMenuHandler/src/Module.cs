/*
 * Registers an extension module that adds report menu items to several main menus and maps those
 * items to the external-link activity. Menu processor hooks, keyed by menu name, run one of two
 * builders that append nodes under fixed root items found by name. The item builder hook maps each
 * added item's Name to a sequence creating a BalanceExternalLinkActivity, so the names written by
 * the builders must match the dictionary keys exactly. A startup script hook also registers one
 * client script.
 */
using ClientModels.Main.Menus;
using ClientModelsPrivate.Main.Menus;
using Common.Trees;
using ExtensionModules.Interfaces;
using ExtensionModules.Interfaces.Extensions;
using FlowControl.Builder.Elements;
using Models.Shared.Menus;
using ModelsShared.Common.Menus;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BalanceMainMenuHandler
{
    public class Module : ExtensionModuleBase
    {
        /// <summary>
        /// Static list built once and shared by every instance. The anonymous objects' property
        /// names match the activity constructor's caption, unitCode and embedUrl parameters.
        /// </summary>
        private static readonly IList<IHook> _hooks = new List<IHook>
        {
            SystemScriptResourcesHook.Make(() => new[] {"~/Modules/BalanceMainMenuHandler/scripts/tab_listener.js"}),
            MainMenuProcessorHook.Make("Balance", _completeBuilder),
            MainMenuProcessorHook.Make("Monitoring", _completeBuilder),
            MainMenuProcessorHook.Make("BudgAcntBalance", _restrictedBuilder),
            MainMenuItemBuilderHook.Make(new Dictionary<string, Func<Sequence>>
            {
                ["BalanceReportsMenuItem"] = () => new Sequence().Add<BalanceExternalLinkActivity>(new {caption = "Первичные отчеты", unitCode = "BalanceReports", embedUrl = "embedded.html"}),
                ["BalanceConsolidatedReportsMenuItem"] = () => new Sequence().Add<BalanceExternalLinkActivity>(new {caption = "Сводные отчеты", unitCode = "BalanceConsolidatedReports", embedUrl = "embedded.html"}),
                ["BalanceCompareReportMenuItem"] = () => new Sequence().Add<BalanceExternalLinkActivity>(new {caption = "Протоколы сравнения отчетов", unitCode = "BalanceCompareReports", embedUrl = "embedded.html"}),
                ["BalanceAboutBoxMenuItem"] = () => new Sequence().Add<BalanceExternalLinkActivity>(new {caption = "Сведение отчетности Онлайн - О программе", unitCode = "stub", embedUrl = "aboutbox.html"})
            })
        };
        
        /// <summary>
        /// Adds a separator and only the primary reports item under one root, then the about box
        /// item under the second root. First throws if no child has the wanted name. A null Root or
        /// Children makes collection null, so the following Add throws. Each call appends again, so
        /// running it twice duplicates the items.
        /// </summary>
        private static IMainMenu _restrictedBuilder(IMainMenu mainMenu)
        {
            const string mainReportsRootMenuItemName = "{BA073333-DFBC-4BA3-8EA7-172F3F6B4FEE}";
            const string reportsOnlineRootMenuItemName = "{1A5BD3EF-36FA-4586-8038-ED2792F0D194}";
            {
                // The cast assumes every top-level child's value implements IMenuItem; any other
                // type throws InvalidCastException.
                IList<Node<IMainMenuItem>> collection = mainMenu.Root?.Children?.First(x => ((IMenuItem) x.Value)?.Name == mainReportsRootMenuItemName).Children;
                collection.Add(new MainMenuItemNode { Value = new MainMenuItem { IsSeparator = true} });
                collection.Add(new MainMenuItemNode { Value = new MainMenuItem { Name = "BalanceReportsMenuItem", Caption = "Сведение отчетности Онлайн - Первичные отчеты" } });
            }
            {
                IList<Node<IMainMenuItem>> collection = mainMenu.Root?.Children?.First(x => ((IMenuItem) x.Value)?.Name == reportsOnlineRootMenuItemName).Children;
                collection.Add(new MainMenuItemNode { Value = new MainMenuItem { Name = "BalanceAboutBoxMenuItem", Caption = "Сведение отчетности Онлайн - О программе..." } });
            }
            return mainMenu;
        }

        /// <summary>
        /// Same pattern as the restricted builder, but the first root gets all three report items
        /// after the separator. The about box root name is shared with the restricted builder.
        /// </summary>
        private static IMainMenu _completeBuilder(IMainMenu mainMenu)
        {
            const string mainReportsRootMenuItemName = "{EA4C0940-7381-4D02-BAC5-AA567EAAD93A}";
            {
                IList<Node<IMainMenuItem>> collection = mainMenu.Root?.Children?.First(x => ((IMenuItem) x.Value)?.Name == mainReportsRootMenuItemName).Children;
                collection.Add(new MainMenuItemNode { Value = new MainMenuItem { IsSeparator = true} });
                collection.Add(new MainMenuItemNode { Value = new MainMenuItem { Name = "BalanceReportsMenuItem", Caption = "Сведение отчетности Онлайн - Первичные отчеты" } });
                collection.Add(new MainMenuItemNode { Value = new MainMenuItem { Name = "BalanceConsolidatedReportsMenuItem", Caption = "Сведение отчетности Онлайн - Сводные отчеты" } });
                collection.Add(new MainMenuItemNode { Value = new MainMenuItem { Name = "BalanceCompareReportMenuItem", Caption = "Сведение отчетности Онлайн - Протоколы сравнения отчетов" } });
            }
            const string reportsOnlineRootMenuItemName = "{1A5BD3EF-36FA-4586-8038-ED2792F0D194}";
            {
                IList<Node<IMainMenuItem>> collection = mainMenu.Root?.Children?.First(x => ((IMenuItem) x.Value)?.Name == reportsOnlineRootMenuItemName).Children;
                collection.Add(new MainMenuItemNode { Value = new MainMenuItem { Name = "BalanceAboutBoxMenuItem", Caption = "Сведение отчетности Онлайн - О программе..." } });
            }
            return mainMenu;
        }

        public override string ModuleName => "BalanceMainMenuHandler";

        public override string AuthorInfo => "Prilerex mill";

        /// <summary>
        /// Exposes the shared static list, so any change made to it through this property affects
        /// all instances.
        /// </summary>
        public override IList<IHook> Hooks => _hooks;
    }
}
