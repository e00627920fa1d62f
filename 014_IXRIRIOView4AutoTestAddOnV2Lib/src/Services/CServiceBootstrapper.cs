/*
 * Builds the process-wide service provider once from a service collection; other code reads
 * ServiceProvider, which stays null until Initialize runs.
 */
using Microsoft.Extensions.DependencyInjection;
using System;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.Services
{
    public static class CServiceBootstrapper
    {
        public static IServiceProvider ServiceProvider { get; private set; }
        private static bool IsInitialized = false;

        public static void Initialize(ServiceCollection a_Services)
        {
            // A second call throws rather than replacing the provider.
            if (IsInitialized)
            {
                throw new System.ApplicationException("CServiceProvider.Initialize can only be called once.");
            }

            ServiceProvider = a_Services.BuildServiceProvider();
            IsInitialized = true;
        }
    }
}
