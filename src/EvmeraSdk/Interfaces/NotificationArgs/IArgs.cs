namespace Evmera.NotifcationArgs
{
    public interface IArgs
    {
    }
}
