/*
 * Contract for building and showing a GUI from event arguments.
 */
using System.ServiceModel;
using System;

namespace Utils
{
    public interface ITBHandleGUI
    {
        void CreateAndDisplayGUI(EventArgs args);
    }


}
