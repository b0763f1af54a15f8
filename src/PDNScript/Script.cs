/*
 * Keeps a script as a list of functions, each holding its full source text, header included. A
 * script is loaded from one text file by cutting out function blocks with a regex, sorted by name,
 * and written back joined by blank lines. CreateScript gives a one-function default, and
 * CreateFunction adds the next free MyEffectN. Variable is a plain name, value and type holder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace PDNScript
{
    /// <summary>
    /// The constructor is protected, so scripts come from CreateScript or LoadScript.
    /// </summary>
    public class Script
    {
        public string ScriptFile { get; set; }
        public List<Function> Functions { get; set; }

        protected Script(){
            Functions = new List<Function>();
        }

        public static Script CreateScript()
        {
            Script script = new Script();
            Function func = new Function();
            func.Script = "function MyEffect1()\r\n{\r\n\r\n}\r\n";
            func.Name = "MyEffect1";
            script.Functions.Add(func);
            return script;
        }

        /// <summary>
        /// Only the text matched as function blocks is kept, with the surrounding whitespace inside
        /// each match; anything between blocks is dropped. Only empty parameter lists match. A file
        /// declaring B before A loads as A, B.
        /// </summary>
        public static Script LoadScript(string file)
        {
            Script script = new Script();
            script.ScriptFile = file;
            string scriptContents = File.ReadAllText(file);
            // Each match is a whole "function name() { ... }" block. The body ends at the '}' that
            // closes its '{': nested braces are counted, and braces in strings and comments are
            // skipped.
            Regex funcRegex = new Regex(@"\s*function\s+(?<name>([a-zA-Z_][a-zA-Z0-9_]*))\s*[(]+\s*[)]\s*{(?>""[^""\r\n]*""|//[^\n]*|/\*[\s\S]*?\*/|[^{}]|{(?<open>)|}(?<-open>))*(?(open)(?!))}\s*");
            MatchCollection funcMatches = funcRegex.Matches(scriptContents);
            foreach (Match match in funcMatches)
            {
                Function func = new Function();
                func.Script = match.Value;
                func.Name = match.Groups["name"].Value;
                script.Functions.Add(func);
            }
            script.Functions.Sort((r,t) => r.Name.CompareTo(t.Name));
            
            return script;
        }

        /// <summary>
        /// If MyEffect1 and MyEffect3 exist, i = 1 is taken and i = 2 is free, so the result is
        /// MyEffect2. Sorting keeps the list in the same order LoadScript produces.
        /// </summary>
        public Function CreateFunction()
        {
            string name = "MyEffect";
            int i = 1;
            while (Functions.Exists(f => f.Name == name + i)) i++;
            Function func = new Function();
            func.Name = name + i;
            func.Script = "function "+func.Name + "()\r\n{\r\n\treturn source.Sepia();\r\n}\r\n";
            Functions.Add(func);
            Functions.Sort((r, t) => r.Name.CompareTo(t.Name));
            return func;
        }

        /// <summary>
        /// Each function is trimmed and followed by a blank line, and the whole file is replaced in
        /// list order. LoadScript reads back only the blocks, so loading and saving round-trip.
        /// </summary>
        public void Save()
        {
            
            StringBuilder sb = new StringBuilder();

            foreach (Function func in this.Functions)
            {
                sb.AppendLine(func.Script.Trim());
                sb.AppendLine();
            }

            File.WriteAllText(this.ScriptFile, sb.ToString());
        }
    }

    public class Variable
    {
        public Variable() { }
        public Variable(string name, Type type)
        {
            this.Name = name;
            this.Type = type;
            this.Value = null;
        }
        public string Name { get; set; }
        public object Value { get; set; }
        public Type Type { get; set; }
    }

    public class Function
    {
        public string Name { get; set; }
        public string Script { get; set; }
    }
}
