/*
 * Opens and closes the MES and product-analyse database clients. Errors are logged through
 * DebugTerminal and not passed on. The options given to the constructor are only stored.
 */
using AnalyseToolQueryExtension.Objects;
using System;
using System.Threading.Tasks;

namespace AnalyseToolQueryExtension
{
    public class QueryTerminal
    {
        private TerminalOptions _options = null;

        public QueryTerminal()
        {
            _options = new TerminalOptions();
        }

        public QueryTerminal(TerminalOptions options)
        {
            _options = options;
        }

        public async Task ConnectAll()
        {
            try
            {
                // The finally block makes sure the product-analyse connect is tried even when the
                // MES connect throws. If both throw, the later exception is the one that gets
                // logged.
                try
                {
                    await MesDataBaseClient.Connect();
                }
                finally
                {
                    await ProductAnalyseDataBaseClient.Connect();
                }
            }
            catch (Exception ex)
            {
                DebugTerminal.Error(nameof(ConnectAll), ex);
            }
        }

        public async Task Connect(ConnectionType type)
        {
            try
            {
                // Any other ConnectionType value does nothing.
                switch (type)
                {
                    case ConnectionType.MesDataBase:
                        await MesDataBaseClient.Connect();
                        break;
                    case ConnectionType.ProductAnalyseDataBase:
                        await ProductAnalyseDataBaseClient.Connect();
                        break;
                }
            }
            catch (Exception ex)
            {
                DebugTerminal.Error(nameof(Connect), ex);
            }
        }

        public async Task DisconnectAll()
        {
            try
            {
                // If the MES disconnect throws, the product-analyse disconnect is skipped and only
                // the error is logged.
                await MesDataBaseClient.Disconnect();
                await ProductAnalyseDataBaseClient.Disconnect();
            }
            catch (Exception ex)
            {
                DebugTerminal.Error(nameof(DisconnectAll), ex);
            }
        }
    }
}
