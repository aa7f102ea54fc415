/*
 * Keeps an ordered list of named parameters, parses an argument array into it, checks the result
 * and renders a help text. Parse makes one pass over the arguments. A word starting with '/' or
 * '-' marks a parameter as given, the next plain word becomes its value, and "name=value" sets
 * both at once; unknown names are added as they appear. Validate runs Parse, then each parameter's
 * own check, and stops at the first failure. FormatGuide builds help text from the parameters that
 * have descriptions, padding names to the longest name seen.
 */
using System;
using System.Collections.Generic;

namespace talnenia.Common
{
    public class CommandLine
    {
        public class Parameter
        {
            /// <summary>
            /// Value starts as the default. Options come from a '|'-separated string, so "on|off"
            /// gives two options; null or empty leaves Options null and HasOptions false.
            /// </summary>
            public Parameter(string name, string options, string default_value, string description, bool mandatory)
            {
                Name = name;
                Value = default_value;
                Description = description;
                IsMandatory = mandatory;
                if (!string.IsNullOrEmpty(options))
                {
                    Options = options.Split('|');
                }

                HasOptions = Options != null && Options.Count > 0;
            }

            public string Name { get; protected set; }

            public string Description { get; set; }

            public string Value { get; set; }

            public IList<string> Options { get; protected set; }

            public bool IsMandatory { get; set; }

            /// <summary>
            /// Defaults to false, so GetParameter ignores case for this entry unless this is set.
            /// </summary>
            public bool IsCaseSensitive { get; set; }

            /// <summary>
            /// Set only by Parse; nothing shown resets it.
            /// </summary>
            public bool IsSpecified { get; set; }

            public bool HasOptions { get; protected set; }

            public bool IsValid { get; protected set; }

            /// <summary>
            /// An unspecified parameter is valid unless mandatory. A specified one with options
            /// needs a Value equal to one option under default string equality, so this check is
            /// case-sensitive whatever IsCaseSensitive says: with options "on|off", "ON" fails.
            /// </summary>
            public virtual bool Validate()
            {
                if (!IsSpecified)
                {
                    IsValid = !IsMandatory;
                    return IsValid;
                }

                if (Options != null)
                {
                    if (Options == null || !Options.Contains(Value))
                    {
                        IsValid = false;
                        return false;
                    }
                }

                IsValid = true;
                return true;
            }
        }

        /// <summary>
        /// Longest name seen, including names Parse adds with their prefix such as "/x". It sets
        /// the name column width in FormatParam.
        /// </summary>
        private int maxNameLength;
        /// <summary>
        /// Insertion order decides both lookup order and the order of help output.
        /// </summary>
        private List<Parameter> m_params;

        public CommandLine()
        {
            m_params = new List<Parameter>();
            // Used as the first word of the generated usage line.
            Executable = System.AppDomain.CurrentDomain.FriendlyName;
        }

        public bool IsValid { get; protected set; }
        public string[] Args { get; protected set; }
        public string Executable { get; protected set; }


        public string Description { get; set; }

        public string Usage { get; set; }

        public string SeeAlso { get; set; }

        public string Details { get; set; }

        public string Examples { get; set; }

        public string Copyright { get; set; }


        public bool DisplayGuide => GetParameter("Help")?.IsSpecified ?? false;
        /// <summary>
        /// False before Parse, since a null Args makes the lifted comparison false.
        /// </summary>
        public bool HasArgs => Args?.Length > 0;

        /// <summary>
        /// Yields "" both for unknown names and for null values.
        /// </summary>
        public string this[string name]
        {
            get
            {
                var param = GetParameter(name);
                var result = param?.Value;
                return result ?? "";
            }
        }

        /// <summary>
        /// Characters that mark a switch; GetParameter also strips them before comparing names.
        /// </summary>
        private static readonly string ArgHeaders = "/-";

        /// <summary>
        /// If a matching name exists, that entry is returned unchanged and the new options, default
        /// and description are ignored; Parse relies on this to reuse entries. New entries are
        /// never mandatory.
        /// </summary>
        public Parameter AddParameter(string name, string values, string default_value, string description)
        {
            var param = GetParameter(name);
            if (param == null)
            {
                param = new Parameter(name, values, default_value, description, false);
                m_params.Add(param);
                this.maxNameLength = Math.Max(this.maxNameLength, name.Length);
            }
            return param;
        }

        /// <summary>
        /// Returns false for null or a name already present, keeping names unique; unlike the
        /// string overload, this can add a mandatory or derived parameter.
        /// </summary>
        public bool AddParameter(Parameter param)
        {
            if (param == null)
            {
                return false;
            }

            if (GetParameter(param.Name) != null)
            {
                return false;
            }

            m_params.Add(param);
            this.maxNameLength = Math.Max(this.maxNameLength, param.Name.Length);
            return true;
        }


        /// <summary>
        /// Linear search; each entry's own IsCaseSensitive decides whether a given name matches.
        /// A leading '/' or '-' is not part of the match, so "/Analyze" finds "Analyze".
        /// </summary>
        public Parameter GetParameter(string name)
        {
            foreach (var param in m_params)
            {
                if (param.Name.TrimStart(ArgHeaders.ToCharArray()).Equals(name.TrimStart(ArgHeaders.ToCharArray()), param.IsCaseSensitive ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase))
                {
                    return param;
                }
            }

            return null;
        }

        /// <summary>
        /// Parse updates the shared entries, so values and IsSpecified flags from an earlier call
        /// remain.
        /// </summary>
        public virtual bool Validate(string[] args)
        {
            Parse(args);

            foreach (var param in m_params)
            {
                // Later parameters are not checked, so their IsValid keeps whatever it held
                // before.
                if (!ValidateParameter(param))
                {
                    IsValid = false;
                    return false;
                }
            }
            IsValid = true;
            return true;
        }

        /// <summary>
        /// For "/Analyze out.txt /Repair /x=1", Analyze gets "out.txt", Repair is marked given with
        /// "", and "/x" is added with value "1". A plain "x=1" after "/Repair" would instead become
        /// Repair's value, because the pending-value branch is tested first.
        /// </summary>
        protected virtual void Parse(string[] args)
        {
            // The switch waiting for a value; only one plain word is taken before this is cleared.
            Parameter last = null;
            foreach (var argsItem in args)
            {
                // A plain word with nothing pending falls through; without '=' it is registered as
                // a parameter name of its own.
                if (!IsParameter(argsItem) && last != null)
                {
                    last.Value = argsItem;
                    last = null;
                }
                else if (argsItem.Contains("="))
                {
                    // Only the first '=' separates name from value; for "a=b=c" the value becomes
                    // "b=c".
                    var names = argsItem.Split(new[] { '=' }, 2);
                    // The name keeps its prefix, but because GetParameter strips it, "/REGKEY=abc"
                    // reuses an existing REGKEY entry.
                    var param = AddParameter(names[0], "", "", "");
                    param.Value = names[1];
                    param.IsSpecified = true;
                    // The value is given, so a bare word after it is not taken as its value.
                    last = null;
                }
                else
                {
                    last = GetParameter(argsItem);
                    if (last == null)
                    {
                        // Unknown switches get an empty default, so value getters see "" when no
                        // value follows.
                        last = AddParameter(argsItem, "", "", "");
                    }
                    last.IsSpecified = true;
                }
            }

            // Stored only after the loop, so HasArgs stays false during parsing.
            Args = args;
        }

        protected virtual bool IsParameter(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return false;
            }

            // Only the first character counts, so "-5" is treated as a switch and cannot become a
            // value through the plain-word rule.
            return ArgHeaders.Contains(s[0].ToString() ?? "");
        }

        protected virtual bool ValidateParameter(Parameter param)
        {
            return param.Validate();
        }

        public void PringGuide()
        {
            Console.WriteLine(FormatGuide());
        }

        public string FormatGuide()
        {
            string guide = "";

            if (!string.IsNullOrEmpty(this.Description))
            {
                guide += this.Description + "\n";
            }

            if (string.IsNullOrEmpty(this.Usage))
            {
                // The generated line is stored in Usage, so later calls reuse it even if
                // parameters were added in the meantime.
                this.Usage = FormatGuideUsage();
            }
            guide += this.Usage;

            guide += FormatGuideParameters();

            if (!string.IsNullOrEmpty(this.Details))
            {
                guide += this.Details + "\n";
            }

            if (!string.IsNullOrEmpty(this.Examples))
            {
                guide += "Examples:\n" + this.Examples + "\n";
            }

            if (!string.IsNullOrEmpty(this.SeeAlso))
            {
                guide += "See also: " + this.SeeAlso + "\n";
            }

            if (!string.IsNullOrEmpty(this.Copyright))
            {
                guide += this.Copyright + "\n";
            }

            return guide;
        }

        //  Usage :  Exe -p1 -p2 [-opt1] [-opt2]
        private string FormatGuideUsage()
        {
            // With the two described switches from AppCommandLine this yields "exe
            // [ForceActiveCare] [ForceAVDefs] ".
            string usage = "";

            foreach (Parameter param in m_params)
            {
                usage += FormatParamUsage(param);
            }

            if (usage == "")
            {
                return "";
            }

            return Executable + " " + usage + "\n";
        }

        //      -p1    first param mandatory
        //      -p2    second manditory param

        // opt:
        //      -opt1  first optional param
        //      -opt2  second optional param
        private string FormatGuideParameters()
        {
            string guide = "";
            foreach (Parameter param in m_params)
            {
                guide += FormatParam(param);
            }

            if (guide == "")
            {
                return "";
            }

            return guide + "\n";
        }

        // format parameter for usage
        protected virtual string FormatParamUsage(Parameter param)
        {
            // Parameters without a description are left out of both the usage line and the table.
            string usage = "";
            string param_options;

            if (string.IsNullOrEmpty(param.Description))
            {
                return "";
            }

            if (param.HasOptions)
            {
                // Options "on|off" render as " [on | off]".
                param_options = " [" + string.Join(" | ", param.Options) + "]";
            }
            else
            {
                param_options = "";
            }

            // Mandatory parameters appear bare, optional ones in brackets.
            if (param.IsMandatory)
            {
                usage += param.Name + param_options + " ";
            }
            else
            {
                usage += "[" + param.Name + param_options + "] ";
            }

            return usage;
        }

        protected virtual string FormatParam(Parameter param)
        {
            string line = "";
            // With maxNameLength 15 the format is "{0,-15}    {1}\n": the name is left-aligned and
            // padded to 15 characters, followed by four spaces and the text.
            string format = "{0,-" + maxNameLength.ToString() + "}    {1}\n";
            if (string.IsNullOrEmpty(param.Description))
            {
                return "";
            }

            string[] description_list = param.Description.Split('\n');
            line += String.Format(format,
                param.Name,
                description_list[0]);

            // Each further description line repeats the format with an empty name, so the text
            // lines up under the first line.
            for (int i = 1; i < description_list.Length; i++)
            {
                line += String.Format(format,
                    "",
                    description_list[i]);
            }
            return line;
        }
    }
}
