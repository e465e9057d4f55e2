// Stands in for Windows PowerShell's hosting API (System.Management.Automation.dll): commands and their parameters
// are kept as given; a runspace needs the snap-in it is configured with, and no snap-in is installed on this machine,
// so adding one fails as PowerShell fails for a snap-in it does not have.
using System;
using System.Collections.ObjectModel;

namespace System.Management.Automation
{
    public class PSSnapInInfo
    {
    }

    public class PSArgumentException : ArgumentException
    {
        public PSArgumentException(string message) : base(message) { }
    }
}

namespace System.Management.Automation.Runspaces
{
    public class PSSnapInException : Exception
    {
        public PSSnapInException(string message) : base(message) { }
    }

    public class CommandParameter
    {
        public CommandParameter(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public object Value { get; private set; }
    }

    public class CommandParameterCollection : Collection<CommandParameter>
    {
        public void Add(string name) { Add(new CommandParameter(name, null)); }

        public void Add(string name, object value) { Add(new CommandParameter(name, value)); }
    }

    public class Command
    {
        readonly CommandParameterCollection parameters = new CommandParameterCollection();

        public Command(string command) { CommandText = command; }

        public string CommandText { get; private set; }

        public CommandParameterCollection Parameters { get { return parameters; } }
    }

    public class RunspaceConfiguration
    {
        public static RunspaceConfiguration Create() { return new RunspaceConfiguration(); }

        public PSSnapInInfo AddPSSnapIn(string name, out PSSnapInException warning)
        {
            warning = null;
            throw new PSArgumentException("The Windows PowerShell snap-in '" + name + "' is not installed on this machine.");
        }
    }

    public static class RunspaceFactory
    {
        /// <summary>
        /// The configuration is ignored here; PowerShell builds the runspace from it.
        /// </summary>
        public static Runspace CreateRunspace(RunspaceConfiguration configuration) { return new Runspace(); }
    }

    public class Runspace : IDisposable
    {
        internal Runspace() { }

        public void Open() { }

        public void Close() { }

        public void Dispose() { Close(); }

        public Pipeline CreatePipeline() { return new Pipeline(); }

        public Pipeline CreatePipeline(string command)
        {
            Pipeline pipeline = new Pipeline();
            pipeline.Commands.Add(new Command(command));
            return pipeline;
        }
    }

    public class CommandCollection : Collection<Command>
    {
    }

    public class PipelineReader<T>
    {
        readonly Collection<T> items = new Collection<T>();

        public int Count { get { return items.Count; } }

        public Collection<T> ReadToEnd() { return items; }
    }

    public class Pipeline : IDisposable
    {
        readonly CommandCollection commands = new CommandCollection();

        internal Pipeline() { }

        public CommandCollection Commands { get { return commands; } }

        /// <summary>
        /// This gives a new empty reader on every read, so no error records ever appear; PowerShell
        /// returns the reader of the pipeline's own error output.
        /// </summary>
        public PipelineReader<object> Error { get { return new PipelineReader<object>(); } }

        // a runspace without a snap-in knows none of the commands it is given
        public Collection<PSObject> Invoke()
        {
            if (commands.Count > 0)
                throw new CommandNotFoundException("The term '" + commands[0].CommandText + "' is not recognized as the name of a cmdlet.");
            return new Collection<PSObject>();
        }

        public void Dispose() { }
    }
}

namespace System.Management.Automation
{
    public partial class PSObject
    {
    }

    /// <summary>
    /// Derives straight from Exception here, unlike PowerShell's, which derives from
    /// RuntimeException, so a catch of RuntimeException misses it.
    /// </summary>
    public class CommandNotFoundException : Exception
    {
        public CommandNotFoundException(string message) : base(message) { }
    }
}
