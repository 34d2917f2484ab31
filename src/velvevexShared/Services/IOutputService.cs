namespace velvevexShared.Services
{
    /// <summary>
    /// Where the library reports to the person using it.
    /// </summary>
    public interface IOutputService
    {
        void WriteError(string error);
        void WriteInformation(string message);
        void WriteSuccess(string message);
    }
}
