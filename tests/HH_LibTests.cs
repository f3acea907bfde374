using VelroMex;
using Xunit;

public class HH_LibTests
{
    [Fact]
    public void SetDeviceState_restarts_only_a_present_USB_serial_port()
    {
        HH_Lib lib = new HH_Lib();
        Assert.True(lib.SetDeviceState("COM3"));
        Assert.True(lib.SetDeviceState("com3"));
        Assert.True(lib.SetDeviceState("COM4"));
        Assert.False(lib.SetDeviceState("COM1"));
        Assert.False(lib.SetDeviceState("COM9"));
    }
}
