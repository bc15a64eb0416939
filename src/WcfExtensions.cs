using System;
using System.ServiceModel;

namespace Utils
{
    public static class WcfExtensions
    {
        /// <summary>
        /// Runs the work then closes; communication and timeout faults abort and are swallowed, any
        /// other failure aborts and is rethrown.
        /// </summary>
        public static void Using<T>(this T client, Action<T> work) where T : ICommunicationObject
        {
            try
            {
                work(client);
                client.Close();
            }
            catch (CommunicationException)
            {
                client.Abort(); 
            }
            catch (TimeoutException)
            {
                client.Abort();
            }
            catch (Exception)
            {
                client.Abort();
                throw;
            }
        }
    }
}
