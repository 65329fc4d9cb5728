/*
 * Hooks into the service client's "default" middleware so each outgoing request starts a Sentry
 * transaction named from its method and path and carries that transaction's trace header as
 * "sentry-trace". The constructor registers the hook, so creating the object is the whole setup.
 */
using System.Text;
using CYDAVIK.Core.ServiceClient;
using Sentry;
using UnityEngine.Networking;

namespace CYDAVIK.Mastery.Reading.CrashReporting
{
    public class ConfigureSentryAsMiddleware
    {
        private ServiceClient _serviceClient;

        public ConfigureSentryAsMiddleware(ServiceClient serviceClient)
        {
            _serviceClient = serviceClient;
            AddMiddleware();
        }

        private void AddMiddleware()
        {
            _serviceClient.GetMiddleware("default").AddRequestHook(OnRequest, -1);
        }

        private void OnRequest(UnityWebRequest request, IServiceRequestHandler handler)
        {
            StringBuilder transactionName = new StringBuilder();
            transactionName.Append(request.method);
            transactionName.Append(" ");
            transactionName.Append(request.uri.AbsolutePath);
            ITransactionTracer transaction =
                SentrySdk.StartTransaction(new TransactionContext(transactionName.ToString(), "service client request"));

            SentryTraceHeader sentryTraceHeader = transaction.GetTraceHeader();
            request.SetRequestHeader("sentry-trace", sentryTraceHeader.ToString());

            transaction.Finish();
        }
    }
}
