namespace PeltaLor
{
    //! F801W camera: NetCamera.Create returns it for "F801W_IPC"; it uses the base NetCamera protocol as it is
    internal sealed class F801WNetCamera : LorraRia.NetCamera
    {
    }
}
