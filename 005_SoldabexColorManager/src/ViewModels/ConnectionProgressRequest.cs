namespace Soldabex.ColorManager.ViewModels
{
    /// <summary>A progress report of the instrument search that asks the UI thread to show a choice.</summary>
    internal enum ConnectionProgressRequest
    {
        SelectBluetoothDevice
    }
}
