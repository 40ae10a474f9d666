/*
 * Builds one shared HttpClient when Network is first initialized. It has a 5-second timeout and
 * its pooled connections are recycled every 5 minutes. Its User-Agent lists the core module's
 * version, then a fixed comment token, then one product entry for each other loaded Welbeto
 * module. WelbetoToolbox.LoadedWelbetoModules must therefore be filled before Network is first
 * used.
 */
using Eco.Welbeto.Entities;
using Eco.Welbeto.Helpers;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Eco.Welbeto
{
    public sealed class Network
    {
        public static HttpClient WelbetoHttpClient { get; } = GetWelbetoHttpClient();


        private static HttpClient GetWelbetoHttpClient()
        {
            // Closing pooled connections after 5 minutes lets a long-lived client pick up DNS
            // changes.
            SocketsHttpHandler handler = new()
            {
                PooledConnectionLifetime = TimeSpan.FromMinutes(5),
            };

            ProductInfoHeaderValue coreProductHeaderVal = new("WelbetoCoreBot", General.GetWelbetoModule("Eco.Welbeto.Core").DetailedVersion);
            List<ProductInfoHeaderValue>? productHeaderVals = ModulesToUserAgents();

            ProductInfoHeaderValue commentHeaderVal = new("(+https://discord.example)");

            HttpClient retClient = new(handler)
            {
                Timeout = TimeSpan.FromSeconds(5),
            };
            retClient.DefaultRequestHeaders.UserAgent.Add(coreProductHeaderVal);
            retClient.DefaultRequestHeaders.UserAgent.Add(commentHeaderVal);
            if (productHeaderVals is not null && productHeaderVals.Any())
            {
                foreach (ProductInfoHeaderValue item in productHeaderVals)
                {
                    retClient.DefaultRequestHeaders.UserAgent.Add(item);
                }
            }




            return retClient;
        }

        private static List<ProductInfoHeaderValue>? ModulesToUserAgents()
        {
            List<ProductInfoHeaderValue> userAgentHeaderVals = new();
            foreach (WelbetoModule item in WelbetoToolbox.LoadedWelbetoModules)
            {
                // The core module is skipped because it is already the first User-Agent entry.
                if (!item.ModuleFullName.Equals("Eco.Welbeto.Core"))
                    userAgentHeaderVals.Add(new ProductInfoHeaderValue(item.SimpleName, item.DetailedVersion));
            }

            return userAgentHeaderVals;
        }
    }
}
