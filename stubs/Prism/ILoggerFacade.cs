// Stand-in for Microsoft.Practices.Prism.Logging (Prism's logging contract), which no registry
// serves. Only the members the library calls: ILoggerFacade.Log and its Category and Priority
// enums, in the order that ControllerLogging's LogCategory and LogPriority mirror.
namespace Microsoft.Practices.Prism.Logging
{
    public enum Category
    {
        Debug,
        Exception,
        Info,
        Warn
    }

    public enum Priority
    {
        None,
        High,
        Medium,
        Low
    }

    public interface ILoggerFacade
    {
        void Log(string message, Category category, Priority priority);
    }
}
