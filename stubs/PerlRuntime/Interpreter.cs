// Stands in for the PerlNET runtime's Interpreter (PerlRuntime.dll of the Perl Dev Kit) that runs
// the program's Perl packages. This one starts Debian's perl (/usr/bin/perl) once, with PerlNET.pl
// beside this assembly, and speaks a line protocol with it over standard input and output. The
// perl side loads the Perl packages (*.pl) that ship beside the program.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace PerlRuntime
{
    public class Interpreter
    {
        private readonly Process m_oPerl;
        private readonly StreamWriter m_oInput;
        private readonly StreamReader m_oOutput;
        // The argument stack that pushmark starts and the next call consumes.
        private readonly List<string> m_oStack = new List<string>();
        // .NET objects handed to Perl, by the id the Perl proxy carries.
        private readonly Dictionary<int, object> m_oObjects = new Dictionary<int, object>();
        private int m_iNextObjectId = 1;

        /// <summary>
        /// Starts perl and stores the new interpreter in interp. args are extra perl switches (for
        /// example -I folders), and warnings runs perl with -w.
        /// </summary>
        public Interpreter(ref Interpreter interp, string[] args, bool warnings)
        {
            // CodeBase, not Location: a test runner's shadow copy of this assembly has no PerlNET.pl beside it.
            string strFolder = Path.GetDirectoryName(new Uri(typeof(Interpreter).Assembly.CodeBase).LocalPath);
            var oArgs = new StringBuilder();
            if (warnings)
            {
                oArgs.Append("-w ");
            }
            foreach (string strArg in args ?? new string[0])
            {
                oArgs.Append(Quote(strArg)).Append(' ');
            }
            oArgs.Append(Quote(Path.Combine(strFolder, "PerlNET.pl")));

            var oStart = new ProcessStartInfo(File.Exists("/usr/bin/perl") ? "/usr/bin/perl" : "perl", oArgs.ToString())
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                StandardOutputEncoding = new UTF8Encoding(false),
                CreateNoWindow = true,
                WorkingDirectory = strFolder,
            };
            m_oPerl = Process.Start(oStart);
            m_oInput = new StreamWriter(m_oPerl.StandardInput.BaseStream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
            m_oOutput = m_oPerl.StandardOutput;
            interp = this;
            string[] reply = ReadReply();
            if (reply[0] == "X")
            {
                throw new PerlException((string)Decode(reply[1]));
            }
        }

        public bool IsAlive
        {
            get { return !m_oPerl.HasExited; }
        }

        /// <summary>Runs Perl code in package main. A Perl error is thrown as PerlException.</summary>
        public void eval(string code)
        {
            lock (this)
            {
                Send("E", Encode(code));
                string[] reply = ReadReply();
                if (reply[0] == "X")
                {
                    throw new PerlException((string)Decode(reply[1]));
                }
            }
        }

        public void pushmark()
        {
            m_oStack.Clear();
        }

        public void pushstr(string value)
        {
            m_oStack.Add(Encode(value));
        }

        public void pushobj(object value)
        {
            m_oStack.Add(Encode(value));
        }

        /// <summary>Creates a Perl object blessed into package that refers to the .NET object.</summary>
        public SV newobj(string package, object netObject, bool callNew)
        {
            lock (this)
            {
                Send("N", Encode(package), Encode(netObject), callNew ? "1" : "0");
                string[] reply = ReadReply();
                if (reply[0] == "X")
                {
                    throw new PerlException((string)Decode(reply[1]));
                }
                return new SV(this, int.Parse(reply[1], CultureInfo.InvariantCulture), Decode(reply[2]));
            }
        }

        /// <summary>
        /// Calls the sub (or, when method is true, the method on the first pushed value) with the
        /// pushed arguments in list context, ignoring the result.
        /// </summary>
        public void callvoid(bool method, string name, out Exception error)
        {
            Call(method, name, "v", out error);
        }

        /// <summary>As callvoid, in scalar context, returning the result.</summary>
        public SV callobj(bool method, string name, out Exception error)
        {
            return Call(method, name, "s", out error);
        }

        private SV Call(bool method, string name, string context, out Exception error)
        {
            lock (this)
            {
                var oFields = new List<string> { method ? "m" : "f", context, Encode(name) };
                oFields.AddRange(m_oStack);
                m_oStack.Clear();
                Send("C", oFields.ToArray());
                string[] reply = ReadReply();
                if (reply[0] == "X")
                {
                    error = new PerlException((string)Decode(reply[1]));
                    return null;
                }
                error = null;
                return reply.Length > 2 ? new SV(this, int.Parse(reply[1], CultureInfo.InvariantCulture), Decode(reply[2])) : null;
            }
        }

        internal void Free(int address)
        {
            lock (this)
            {
                if (IsAlive)
                {
                    Send("F", address.ToString(CultureInfo.InvariantCulture));
                }
            }
        }

        private void Send(string command, params string[] fields)
        {
            m_oInput.WriteLine(command + (fields.Length > 0 ? "\t" + string.Join("\t", fields) : ""));
        }

        /// <summary>
        /// Reads until Perl answers the request (R or X). Meanwhile Perl may call a method of a .NET
        /// object it holds (B) or drop its proxy of one (D).
        /// </summary>
        private string[] ReadReply()
        {
            while (true)
            {
                string strLine = m_oOutput.ReadLine();
                if (strLine == null)
                {
                    throw new PerlException("The perl interpreter has ended.");
                }
                string[] fields = strLine.Split('\t');
                switch (fields[0])
                {
                    case "R":
                    case "X":
                        return fields;
                    case "D":
                        m_oObjects.Remove(int.Parse(fields[1], CultureInfo.InvariantCulture));
                        break;
                    case "B":
                        CallBack(fields);
                        break;
                }
            }
        }

        /// <summary>Runs the .NET method (or property getter) a Perl proxy called: B id name args…</summary>
        private void CallBack(string[] fields)
        {
            try
            {
                object oTarget = m_oObjects[int.Parse(fields[1], CultureInfo.InvariantCulture)];
                string strName = (string)Decode(fields[2]);
                object[] args = fields.Skip(3).Select(f => Decode(f)).ToArray();
                MethodInfo oMethod = oTarget.GetType().GetMethods()
                    .FirstOrDefault(m => (m.Name == strName || m.Name == "get_" + strName) && m.GetParameters().Length == args.Length);
                if (oMethod == null)
                {
                    throw new MissingMethodException(oTarget.GetType().FullName, strName);
                }
                ParameterInfo[] parameters = oMethod.GetParameters();
                for (int i = 0; i < args.Length; i++)
                {
                    Type type = parameters[i].ParameterType;
                    if (args[i] != null && type != typeof(object) && !type.IsInstanceOfType(args[i]))
                    {
                        args[i] = System.Convert.ChangeType(args[i], type, CultureInfo.InvariantCulture);
                    }
                }
                Send("R", Encode(oMethod.Invoke(oTarget, args)));
            }
            catch (Exception ex)
            {
                Send("X", Encode((ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex).Message));
            }
        }

        // Values on the wire: u = undef, s = string, n = number, p = Perl value by handle,
        // o = .NET object by id (a proxy on the Perl side). Tabs, newlines and backslashes are escaped.
        private string Encode(object value)
        {
            if (value == null)
            {
                return "u";
            }
            if (value is SV)
            {
                return "p" + ((SV)value).Address.ToString(CultureInfo.InvariantCulture);
            }
            if (value is bool)
            {
                return (bool)value ? "n1" : "s";
            }
            if (value is string || value is char)
            {
                return "s" + Escape(value.ToString());
            }
            if (value is IConvertible && value.GetType().IsPrimitive || value is decimal)
            {
                return "n" + System.Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            int id = m_iNextObjectId++;
            m_oObjects[id] = value;
            return "o" + id.ToString(CultureInfo.InvariantCulture);
        }

        private object Decode(string field)
        {
            switch (field[0])
            {
                case 'u':
                    return null;
                case 'o':
                    return m_oObjects[int.Parse(field.Substring(1), CultureInfo.InvariantCulture)];
                default:
                    return Unescape(field.Substring(1));
            }
        }

        private static string Escape(string value)
        {
            return value.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string value)
        {
            var sb = new StringBuilder(value.Length);
            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];
                if (c == '\\' && i + 1 < value.Length)
                {
                    c = value[++i];
                    c = c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c;
                }
                sb.Append(c);
            }
            return sb.ToString();
        }

        private static string Quote(string arg)
        {
            return "\"" + arg.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }
    }
}
