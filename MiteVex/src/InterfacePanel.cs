namespace MiteVex
{
    /// <summary>What a GridOfPanels asks of each of its panels besides being a PanelGenericPlot.</summary>
    interface InterfacePanel
    {
        void TriggerErase();
    }
}
