namespace Evmera.Native
{
    internal struct Point
    {
        public int x;
        public int y;
    }
}
