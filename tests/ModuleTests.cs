// The module's jobs through the example's host; the link tests need stubs/start-db.sh.
using ClientModelsPrivate.Main.Menus;
using ExtensionModules.Interfaces.Extensions;
using Npgsql;
using Parus.Common.Context;
using Parus.Common.Context.Providers;
using Parus.Database.Specialized;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// In the menu theory, each root's items are joined by spaces and the roots by "|", with a
    /// separator shown as "-". So "|- BalanceReportsMenuItem|BalanceAboutBoxMenuItem" means the
    /// first root is empty, the second holds a separator and then the reports item, and the third
    /// holds the about box.
    /// </summary>
    public class ModuleTests
    {
        // The items under each of the host's three root items.
        [Theory]
        [InlineData("Balance", "- BalanceReportsMenuItem BalanceConsolidatedReportsMenuItem BalanceCompareReportMenuItem||BalanceAboutBoxMenuItem")]
        [InlineData("BudgAcntBalance", "|- BalanceReportsMenuItem|BalanceAboutBoxMenuItem")]
        public void MainMenuGetsModuleItems(string application, string items) =>
            Assert.Equal(items, string.Join("|", Host.BuildMainMenu(new BalanceMainMenuHandler.Module(), application).Root.Children
                .Select(r => string.Join(" ", r.Children.Select(n => ((MainMenuItem)n.Value).IsSeparator ? "-" : n.Value.Name)))));

        /// <summary>
        /// Fails unless there is exactly one script hook holding exactly one script, and that
        /// script's file exists under src.
        /// </summary>
        [Fact]
        public void RegisteredScriptIsWhereTheHostServesIt() =>
            Assert.True(File.Exists(Host.MapPath(Assert.Single(new BalanceMainMenuHandler.Module().Hooks.OfType<SystemScriptResourcesHook>().Single().Scripts()))));

        // Sets company 2's options (null: not set), clicks as its user and gives what the client got.
        private static IDictionary<string, object> Click(string menuItemName, string url, string handler)
        {
            // The same provider serves both the setup and the host, so both reach the database
            // named by PARUS_DB, or the local default.
            var databaseProvider = new ContextualParusDatabaseFactoryProvider();
            // Deleting company 2's rows first lets reruns insert the two options without
            // duplicating them.
            using (var connection = databaseProvider.GetDatabaseFactory().CreateConnection())
            using (var command = new NpgsqlCommand("DELETE FROM OPTIONS WHERE COMPANY = 2; INSERT INTO OPTIONS VALUES "
                + "(2, 'BalanceOnlineIntegrateURL', @url), (2, 'BalanceOnlineIntegrateHandler', @handler)", connection))
            {
                command.Parameters.AddWithValue("url", url);
                // A null handler is sent as DBNull.Value, so the row stores SQL NULL, which is the
                // not-set case.
                command.Parameters.AddWithValue("handler", (object)handler ?? DBNull.Value);
                command.ExecuteNonQuery();
            }
            var host = new Host(new ParusSessionContextProvider(new ParusSessionContext(2, "Org2", "user", 77)), databaseProvider);
            host.Click(new BalanceMainMenuHandler.Module(), menuItemName);
            // Each click must send exactly one client command; its parameters are returned.
            return Assert.Single(host.ClientCommands).Parameters;
        }

        [Fact]
        public void ClickedItemOpensLinkBuiltFromOptions()
        {
            var parameters = Click("BalanceConsolidatedReportsMenuItem", "http://balance.test:8080/bo", "h42");
            Assert.Equal("Сводные отчеты", parameters["Caption"]);
            // The expected link carries the handler h42 and the company name Org2 joined by a
            // semicolon, the user name as login and 77, the session ident, as password.
            Assert.Equal("http://balance.test:8080/bo/parusjs/embedded.html?loggedUserHandler=h42;Org2&unitCode=BalanceConsolidatedReports"
                + "&embeddedMode=1&sessionIdent=1&login=user&password=77", parameters["Url"]);
        }

        [Theory]
        [InlineData("balance.test/bo", "http://balance.test/bo/parusjs/aboutbox.html?")]
        [InlineData("https://bo.test/", "https://bo.test/parusjs/aboutbox.html?")]
        public void LinkGetsSchemeWhereMissingAndOneSlash(string url, string start) =>
            Assert.StartsWith(start, (string)Click("BalanceAboutBoxMenuItem", url, "h42")["Url"]);

        /// <summary>
        /// The option check fails on the null handler, and the exception passes unchanged out of
        /// Host.Click.
        /// </summary>
        [Fact]
        public void OptionNotSetEndsInModuleMessage() =>
            Assert.Equal("Не задано значение настройки BalanceOnlineIntegrateHandler. Обратитесь к администратору.",
                Assert.Throws<InvalidOperationException>(() => Click("BalanceReportsMenuItem", "bo.test", null)).Message);
    }
}
