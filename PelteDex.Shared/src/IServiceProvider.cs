/*
 * Gives each external service provider a read-only name, image, large banner and link URL for
 * display. Because it is declared inside PelteDex.Shared, this name takes precedence over
 * System.IServiceProvider in that namespace.
 */
using System;

namespace PelteDex.Shared
{
    public interface IServiceProvider
    {
        String Name
        {
            get;
        }

        String Image
        {
            get;
        }

        String LargeBanner
        {
            get;
        }

        String LinkUrl
        {
            get;
        }
    }
}
