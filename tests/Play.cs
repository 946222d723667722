using System.IO;
using Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// A fresh level built by the host, played through its typed commands; the engine is one per
    /// process, so the tests run one at a time.
    /// </summary>
    public sealed class Play
    {
        private readonly StringWriter output = new StringWriter();

        public Play()
        {
            UnityEngine.Random.InitState(1);
            Session = new Session(output);
        }

        public Session Session { get; }

        /// <summary>The built scene's parts.</summary>
        public Scene Scene => Level.Current;

        /// <summary>What was printed so far.</summary>
        public string Output => output.ToString();

        /// <summary>Runs the commands and returns what they printed.</summary>
        public string Run(params string[] commands)
        {
            var start = output.GetStringBuilder().Length;
            Session.Run(commands);
            return output.ToString().Substring(start);
        }
    }
}
