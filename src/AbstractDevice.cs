using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ImplantController
{
    enum return_values { SUCCESS, FAIL, TIMEOUT }

    /// <summary>
    /// The value is what is sent: VOLTAGE goes out as 1.
    /// </summary>
    public enum focus_type { CURRENT, VOLTAGE }

    /// <summary>
    /// The implant reports bit 0 of its notification byte 10 as this state.
    /// </summary>
    public enum supermode_state { OFF, ON, NOT_IMPLEMENTED }

    public enum notification_type { WAITING, NOT_IMPLEMENTED }

    /// <summary>
    /// One stimulator or implant, over Bluetooth LE or a USB serial port. scan reports each
    /// name found through DeviceScanned; connect sets channel_number and data, one entry a
    /// channel, which readData or the device's notifications keep up to date.
    /// </summary>
    abstract class Device
    {
        public int channel_number;
        public List<CommunicationData> data = new List<CommunicationData>();

        public abstract event Action<string> DeviceScanned;

        public abstract bool is_connected();
        public abstract Task<return_values> connect(string name);
        public abstract Task<return_values> disconnect();
        public abstract Task<return_values> readData();
        public abstract Task<return_values> sendData(int value, focus_type focus, supermode_state state, int channel);
        public abstract Task<return_values> sendSupermode(supermode_state state, int channel);
        protected abstract Task<return_values> sendFocus(focus_type focus, int channel);
        public abstract void scan();
        public abstract void stop_scan();
    }
}
