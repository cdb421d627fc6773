namespace MiteVex
{
    static class TrodalModeFunctions
    {
        /// <summary>The number of wires in a trodal group.</summary>
        public enum Trodalness { Single = 1, Stereotrode = 2, Tetrode = 4 }
    }
}
