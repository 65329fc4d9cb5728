// The host's console: passes everything on to the real console and keeps the lines, so the input script can wait for a log line.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Host
{
    internal sealed class ConsoleRecorder : TextWriter
    {
        private readonly TextWriter _out;
        private readonly List<string> _lines = new List<string>();
        private readonly StringBuilder _line = new StringBuilder();

        internal ConsoleRecorder(TextWriter output)
        {
            _out = output;
        }

        public override Encoding Encoding
        {
            get { return _out.Encoding; }
        }

        internal int LineCount
        {
            get
            {
                lock (_lines)
                {
                    return _lines.Count;
                }
            }
        }

        public override void Write(char value)
        {
            Write(new[] { value }, 0, 1);
        }

        public override void Write(string value)
        {
            if (value != null)
            {
                Write(value.ToCharArray(), 0, value.Length);
            }
        }

        public override void Write(char[] buffer, int index, int count)
        {
            lock (_lines)
            {
                _out.Write(buffer, index, count);
                for (int i = index; i < index + count; i++)
                {
                    if (buffer[i] == '\n')
                    {
                        _lines.Add(_line.ToString());
                        _line.Clear();
                    }
                    else if (buffer[i] != '\r')
                    {
                        _line.Append(buffer[i]);
                    }
                }
            }
        }

        // A line written since line number from that contains text (the script's own echoed commands left out).
        internal bool Contains(string text, int from)
        {
            lock (_lines)
            {
                return _lines.Skip(from).Any(line => line.Contains(text) && !line.StartsWith(InputScript.Echo));
            }
        }
    }
}
