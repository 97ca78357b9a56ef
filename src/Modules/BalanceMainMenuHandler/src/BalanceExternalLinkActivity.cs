/*
 * Opens an external reporting web page from a menu command, building its URL at run time from two
 * database options and the current session. The constructor stores the unit code and page name,
 * and passes a placeholder link to the base activity. InternalExecute reads the options through
 * GetOptionValue, then composes the full URL into _linkUrl. CreateClientParameters then swaps that
 * URL in for the placeholder, so it must run after InternalExecute has set _linkUrl; before that
 * the Url it supplies is null.
 */
using DatabaseCommon.Extensions;
using ParusClient.Activities;
using System;
using System.Collections.Generic;

namespace BalanceMainMenuHandler
{
    public class BalanceExternalLinkActivity : OpenExternalLinkActivity
    {
        private readonly Parus.Common.Context.Providers.IParusSessionContextProvider _sessionProvider;
        private readonly Parus.Database.Specialized.IContextualParusDatabaseFactoryProvider _databaseProvider;
        /// <summary>
        /// Set once by the constructor; appended verbatim as the unitCode query parameter with no
        /// escaping.
        /// </summary>
        private string _unitCode;
        private string _linkUrl;
        /// <summary>
        /// Page name placed after the "parusjs/" path segment, such as embedded.html or
        /// aboutbox.html.
        /// </summary>
        private string _embedUrl;

        public BalanceExternalLinkActivity(string caption, string unitCode, string embedUrl, Parus.Common.Context.Providers.IParusSessionContextProvider sessionProvider, Parus.Database.Specialized.IContextualParusDatabaseFactoryProvider databaseProvider)
          : base(caption, "stub")
        {
            if (sessionProvider == null)
                throw new ArgumentNullException("sessionProvider is not provided");
            if (databaseProvider == null)
                throw new ArgumentNullException("databaseProvider is not provided");
            _sessionProvider = sessionProvider;
            _databaseProvider = databaseProvider;
            _unitCode = unitCode;
            _embedUrl = embedUrl;
        }

        /// <summary>
        /// Opens a fresh connection per call and runs the options procedure for the session's
        /// company, reading only the string output; the other outputs are bound but ignored. A null
        /// or empty string is treated as an unset option and raises InvalidOperationException with
        /// a message naming the option.
        /// </summary>
        protected string GetOptionValue(Parus.Common.Context.IParusSessionContext sessionContext, string optionName)
        {
            var databaseFactory = _databaseProvider.GetDatabaseFactory();

            using (var connection = databaseFactory.CreateConnection())
            using (var procedure = databaseFactory.CreateProcedure(connection, "P_OPTIONS_GET_VALUES"))
            {
                procedure.Parameters.Add("sCODE", optionName);
                procedure.Parameters.Add("nCOMPANY", sessionContext.CompanyIdent);
                procedure.Parameters.Add("nDATA_TYPE", DatabaseCommon.CommonDbType.Decimal, System.Data.ParameterDirection.Output);
                procedure.Parameters.Add("sSTR_VALUE", DatabaseCommon.CommonDbType.Varchar2, System.Data.ParameterDirection.Output);
                procedure.Parameters.Add("nNUM_WIDTH", DatabaseCommon.CommonDbType.Decimal, System.Data.ParameterDirection.Output);
                procedure.Parameters.Add("nNUM_VALUE", DatabaseCommon.CommonDbType.Decimal, System.Data.ParameterDirection.Output);
                procedure.Parameters.Add("dDATE_VALUE", DatabaseCommon.CommonDbType.Date, System.Data.ParameterDirection.Output);
                procedure.ExecuteNonQuery();

                string ret = procedure.Parameters.FromDb<string>("sSTR_VALUE");
                if (string.IsNullOrEmpty(ret))
                    throw new InvalidOperationException($"Не задано значение настройки {optionName}. Обратитесь к администратору.");

                return ret;
            }
        }

        protected override void InternalExecute(FlowControl.Core.IContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context is not provided");
            var sessionContext = _sessionProvider.ParusSessionContext;
            if (sessionContext == null)
                throw new InvalidOperationException("ParusSessionContext == null");
            _linkUrl = GetOptionValue(sessionContext, "BalanceOnlineIntegrateURL");
            if (!_linkUrl.StartsWith("http://") && !_linkUrl.StartsWith("https://"))
                _linkUrl = "http://" + _linkUrl;
            string handler = GetOptionValue(sessionContext, "BalanceOnlineIntegrateHandler");
            // The handler option and the company name are joined with a semicolon into one query
            // value.
            handler += ";" + sessionContext.CompanyName;
            _linkUrl +=
                    (_linkUrl.EndsWith("/") ? "" : "/")
                    + "parusjs/" + _embedUrl
                    + "?loggedUserHandler=" + handler
                    + "&unitCode=" + _unitCode
                    + "&embeddedMode=1&sessionIdent=1"
                    + "&login=" + sessionContext.UserName
                    + "&password=" + sessionContext.SessionIdent;
            base.InternalExecute(context);
        }

        protected override IDictionary<string, object> CreateClientParameters(FlowControl.Core.IContext context)
        {
            IDictionary<string, object> parameters = base.CreateClientParameters(context);
            // Removing first lets Add succeed whether or not the base already supplied a Url
            // entry.
            parameters.Remove("Url");
            parameters.Add("Url", _linkUrl);
            return parameters;
        }
    }
}
