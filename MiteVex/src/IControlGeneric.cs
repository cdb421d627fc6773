namespace MiteVex
{
    /// <summary>A control whose plots are zoomed through UserControlWithZoom and that shows the zoom.</summary>
    interface IControlGeneric
    {
        void SetZoomText(string s);
    }
}
