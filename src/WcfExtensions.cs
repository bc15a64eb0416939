using System;
using System.ServiceModel;

namespace Utils
{
    public static class WcfExtensions
    {
        /// <summary>
        /// Runs the work then closes; communication and timeout faults of the closing abort and are
        /// swallowed, any other failure, the work's included, aborts and is rethrown.
        /// </summary>
        public static void Using<T>(this T client, Action<T> work) where T : ICommunicationObject
        {
            bool worked = false;
            try
            {
                work(client);
                worked = true;
                client.Close();
            }
            catch (CommunicationException)
            {
                client.Abort(); 
                if (!worked) throw;
            }
            catch (TimeoutException)
            {
                client.Abort();
                if (!worked) throw;
            }
            catch (Exception)
            {
                client.Abort();
                throw;
            }
        }
    }
}
