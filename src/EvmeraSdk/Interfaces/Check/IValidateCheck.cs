namespace Evmera.Checks
{
    internal interface IValidateCheck
    {
        bool Validate(CheckResult result);
    }
}
