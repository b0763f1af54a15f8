/*
 * Lets the user edit a set of named script functions kept in one text file, check the function
 * being edited, and run it as an effect. On load it builds a syntax highlighter, a parser and an
 * Interpreter, fills method completion with the names of EffectFactory.ScriptEffects, restores the
 * shared state and shows the remembered function. Apply (button or F6) goes through TryApply to
 * InspectScript, which reparses the editor text into a fresh Interpreter and checks it; on success
 * the host is told the effect token changed. ExecuteScript evaluates the last parsed Interpreter,
 * possibly off the UI thread, and sends saving and status display back to the form through Invoke.
 * A static PDNScriptEditorState carries the script, the selected function and the window placement
 * across dialog instances, and isDirty decides whether the file is rewritten.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PaintDotNet;
using PaintDotNet.Effects;
using System.Linq;
using PDNScriptHighlighter;
using PaintDotNet.PropertySystem;
using PDNScriptor.Properties;
using System.IO;

namespace PDNScript
{
    /// <summary>
    /// Holds what the editor reopens with: the loaded script, the function being edited, and the
    /// window location and size. The constructor's 400x400 at the origin is replaced by the form's
    /// own placement the first time EditorState creates it.
    /// </summary>
    class PDNScriptEditorState
    {
        public PDNScriptEditorState()
        {
            Script = null;
            Function = null;
            Location = new System.Drawing.Point(0, 0);
            Size = new Size(400, 400);
        }

        public Script Script { get; set; }
        public Function Function { get; set; }
        public Point Location { get; set; }
        public Size Size { get; set; }
    }


    public class PDNScriptEditorDialog : EffectConfigDialog
    {
        /// <summary>
        /// Static, so every dialog instance in the process shares one state and a reopened editor
        /// returns to the same function and placement; created lazily by EditorState.
        /// </summary>
        private static PDNScriptEditorState scriptEditorState = null;
        /// <summary>
        /// Message for the status label. It is set directly by checks that add nothing to
        /// Interpreter.Errors (an unassigned returned variable) or copied from the first
        /// interpreter error; empty means no error of its own.
        /// </summary>
        private string ScriptError = "";
        private int ScriptErrorPos = -1;
        /// <summary>
        /// Set by any text change made outside SelectFunction and by adding a function; SaveState
        /// writes the file only while it is set.
        /// </summary>
        private bool isDirty = false;
        private TextHighlighter highlighter;
        private PDNScriptHighlighter.Parser highlightparser;
        private PDNScriptHighlighter.Scanner highlightscanner;
        private Parser parser;
        private Scanner scanner;
        /// <summary>
        /// Two completion lists on the same editor: method names fixed at load from the script
        /// effects, and variable names rebuilt from each parse.
        /// </summary>
        private AutoComplete autoCompleteMethods;
        private AutoComplete autoCompleteVariables;
        private List<string> FunctionCalls;
        /// <summary>
        /// "source" plus every assignment target, rebuilt by UpdateVariables; it stays null until
        /// the first UpdateVariables call.
        /// </summary>
        private List<string> AssignedVars;
        /// <summary>
        /// Replaced by each parse, so ExecuteScript evaluates whatever was parsed last; it is also
        /// the object locked around parsing and evaluation.
        /// </summary>
        public Interpreter Interpreter;
        /// <summary>
        /// Character from the last KeyPress, cleared on every KeyDown, so KeyUp reacts only to keys
        /// that actually typed '.', '(' or ')'.
        /// </summary>
        private char lastKeyChar;

        /// <summary>
        /// The first access seeds the new shared state with the form's current Location and Size,
        /// so a first opening keeps the designer placement.
        /// </summary>
        private PDNScriptEditorState EditorState
        {
            get
            {
                if (scriptEditorState == null)
                {
                    scriptEditorState = new PDNScriptEditorState();
                    scriptEditorState.Location = Location;
                    scriptEditorState.Size = Size;
                }

                return scriptEditorState;
            }
        }

        public PDNScriptEditorDialog() : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Order matters here: colouring the initial text changes it and sets isDirty, which
        /// LoadState then clears. The parser and Interpreter must exist before SelectFunction,
        /// because it ends in TryApply, which parses.
        /// </summary>
        void PDNScriptEditorDialog_Load(object sender, EventArgs e)
        {
            this.highlightscanner = new PDNScriptHighlighter.Scanner();
            this.highlightparser = new PDNScriptHighlighter.Parser(highlightscanner);
            this.highlighter = new TextHighlighter(this.rtScript, this.highlightscanner, this.highlightparser);
            this.highlighter.HighlightText();

            this.scanner = new Scanner();
            this.parser = new Parser(scanner);
            this.Interpreter = new Interpreter();

            this.autoCompleteMethods = new AutoComplete(rtScript);
            foreach(ScriptEffect sf in EffectFactory.ScriptEffects)
                this.autoCompleteMethods.WordList.Items.Add(sf.Name);

            this.autoCompleteVariables = new AutoComplete(rtScript);
            
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            LoadState();

            // EditorState.Function is already this function, so SelectFunction does not copy the
            // designer's sample text into it; it only loads and checks it.
            SelectFunction(EditorState.Function);
        }
        /// <summary>
        /// True while SelectFunction swaps the editor text. It blocks the re-entry caused by the
        /// combo box event, and it stops TextChanged from marking the script dirty.
        /// </summary>
        private bool isSelectingFunction = false;
        private ToolStripComboBox functionsComboBox;
        private ToolStripMenuItem newScriptMenuItem;

        /// <summary>
        /// The file is reread on every opening. If it holds no function blocks, a fresh default
        /// script is used. The remembered function is found again by name, since the loaded
        /// Function objects are new; if that name is gone, the first function in sorted order is
        /// chosen. ScriptFile is set on both paths so that Save writes back to the same path.
        /// </summary>
        private void LoadState()
        {
            this.Location = EditorState.Location;
            this.Size = EditorState.Size;

            string scriptFile = AppDomain.CurrentDomain.BaseDirectory + "Effects\\PDNScriptor.txt";

            if (File.Exists(scriptFile))
            {
                EditorState.Script = Script.LoadScript(scriptFile);
                if (EditorState.Script.Functions.Count == 0)
                {
                    EditorState.Script = Script.CreateScript();
                }
                if (EditorState.Function == null)
                {
                    EditorState.Function = EditorState.Script.Functions[0];
                }
                else
                {
                    EditorState.Function = EditorState.Script.Functions.FirstOrDefault(f => f.Name == EditorState.Function.Name);
                    if (EditorState.Function == null)
                        EditorState.Function = EditorState.Script.Functions[0];
                }
            }
            else
            {
                EditorState.Script = Script.CreateScript();
                EditorState.Function = EditorState.Script.Functions[0];
            }
            EditorState.Script.ScriptFile = scriptFile;

            RefreshFunctionList();

            // Colouring the text in Load changes rtScript.Text, which sets isDirty. Clearing it here
            // keeps an unedited session from rewriting the file.
            isDirty = false;
        }

        /// <summary>
        /// Copies the editor text into the current function and rewrites the whole file only when
        /// something changed. Location and size are recorded every time, so the next dialog opens
        /// where this one was. It is called from OK and after an error-free ExecuteScript.
        /// </summary>
        private void SaveState()
        {
            if (isDirty)
            {
                EditorState.Function.Script = this.rtScript.Text;
                EditorState.Script.Save();
                isDirty = false;
            }
            EditorState.Location = Location;
            EditorState.Size = Size;
        }

        /// <summary>
        /// The Function objects themselves are the combo items, with DisplayMember showing their
        /// Name. The list has to be rebuilt after a rename or an addition for the new name to
        /// appear.
        /// </summary>
        private void RefreshFunctionList()
        {
            this.functionsComboBox.Items.Clear();
            foreach (Function f in EditorState.Script.Functions)
                this.functionsComboBox.Items.Add(f);

            this.functionsComboBox.ComboBox.DisplayMember = "Name";
        }


        private void btnOK_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            SaveState();
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void btnApply_Click(object sender, EventArgs e)
        {
            TryApply();
        }

        /// <summary>
        /// The status label is refreshed on both paths. Only a passing check tells the host to
        /// render again with the new Interpreter; a failing one returns focus to the editor.
        /// </summary>
        private void TryApply()
        {
            if (InspectScript())
            {
                UpdateInterpreterStatus();
                base.OnEffectTokenChanged();
            }
            else
            {
                UpdateInterpreterStatus();
                this.rtScript.Focus();
            }
        }

        /// <summary>
        /// Copies the editor text into the current function and reparses it into the Interpreter
        /// returned by Reset. The checks then run in order: single declaration (with name sync),
        /// parse errors, known method calls, a return statement with a value, and an assigned
        /// returned variable. It returns false at the first check that fails.
        /// </summary>
        private bool InspectScript()
        {
            // ExecuteScript takes the same lock while evaluating, so a check waits for a running
            // evaluation to finish.
            lock (Interpreter)
            {
                //Reset the error values
                ScriptError = "";
                ScriptErrorPos = -1;
                this.FunctionCalls = new List<string>();

                EditorState.Function.Script = this.rtScript.Text;

                this.Interpreter = (Interpreter)parser.Parse(EditorState.Function.Script, Interpreter.Reset());
                List<ParseNode> funcs = Interpreter.FindTokens(TokenType.Function);
                // A second declaration is reported at the second one, but the checks go on, so the
                // first declaration's name is still synced below.
                if (funcs.Count > 1)
                {
                    Interpreter.Errors.Add(new ParseError("Multiple function declaration not allowed", -2, funcs[1].Nodes[0]));
                }
                if (funcs.Count == 1)
                {
                    //Set function name
                    string functionName = funcs[0].Nodes[1].Nodes[0].Token.Text;
                    // The declared name wins over the stored one, and the list is rebuilt so it
                    // shows the new name. When this runs from within SelectFunction, the nested
                    // SelectFunction call returns at once because of its guard.
                    if (EditorState.Function.Name != functionName)
                    {
                        EditorState.Function.Name = functionName;
                        RefreshFunctionList();
                        SelectFunction(EditorState.Function);
                    }
                }
                // Parse errors end the check here, before the steps below index into the tree.
                if (Interpreter.Errors.Count > 0)
                    return false;
                
                // This must run before the return check, because it fills AssignedVars.
                UpdateVariables(this.Interpreter);

                List<ParseNode> func_calls = Interpreter.FindTokens(TokenType.FunctionCall);
                foreach(ParseNode func_call in func_calls)
                {
                    string func = func_call.Nodes[0].Token.Text;
                    FunctionCalls.Add(func);
                    // Only the first call to an unknown method is reported, since the method
                    // returns right away.
                    if (EffectFactory.ScriptEffects.Exists(sf => sf.Name == func) == false)
                    {
                        Interpreter.Errors.Add(new ParseError(func + " method does not exist", -2, func_call.Nodes[0]));
                        return false;
                    }
                }

                List<ParseNode> returns = Interpreter.FindTokens(TokenType.ReturnStatement);
                if (returns.Count == 0)
                {
                    Interpreter.Errors.Add(new ParseError("Function is missing return statement", -2, 0, 0, 0, 1));
                    return false;
                }
                // A return statement was found, but it has no expression under it.
                if (returns[0].Nodes.Count < 2 || returns[0].Nodes[1].Nodes.Count == 0)
                {
                    Interpreter.Errors.Add(new ParseError("No return value specified", -2, returns[0].Nodes[0]));
                    return false;
                }

                // Only the first return statement is examined. A bare returned variable must be
                // "source" or the target of some assignment anywhere in the script. This error
                // goes to ScriptError rather than Interpreter.Errors, so the status shows it
                // without selecting any text.
                if (returns[0].Nodes[1].Nodes[0].Token.Type == TokenType.Variable)
                {
                    string varname = returns[0].Nodes[1].Nodes[0].Nodes[0].Token.Text;
                    if (!AssignedVars.Contains(varname)){
                        ScriptError = varname + " is not assigned a value";
                        ScriptErrorPos = returns[0].Nodes[1].Nodes[0].Nodes[0].Token.StartPos;
                        return false;
                    }
                }
                return Interpreter.Errors.Count == 0;
            }
            
        }

        /// <summary>
        /// Shows "No errors" only when both error sources are empty; otherwise ScriptError takes
        /// priority over the first interpreter error. Text is selected only for an interpreter
        /// error with a non-negative position, and at least one character is selected, even for a
        /// zero-length error.
        /// </summary>
        private void UpdateInterpreterStatus()
        {
            if (Interpreter.Errors.Count == 0 && string.IsNullOrEmpty(ScriptError))
            {
                labelResult.Text = "No errors";
                toolTipError.SetToolTip(labelResult, "");
                labelResult.Visible = true;
                return;
            }

            if (string.IsNullOrEmpty(ScriptError))
                ScriptError = Interpreter.Errors[0].Message;

            labelResult.Text = "Error: " + ScriptError;
            toolTipError.SetToolTip(labelResult, ScriptError);
            labelResult.Visible = true;
            
            if (Interpreter.Errors.Count > 0 && Interpreter.Errors[0].Position >= 0)
            {
                this.rtScript.Select(Interpreter.Errors[0].Position, Interpreter.Errors[0].Length > 0 ? Interpreter.Errors[0].Length : 1);
                this.rtScript.Focus();
            }
                

        }

        /// <summary>
        /// Returns null when nothing has been parsed yet, when evaluation reports errors, or when
        /// the result is not a Surface. The error count is captured inside the lock so that the
        /// steps after it do not read Errors unlocked. An error-free run with pending edits saves
        /// the file, and the status label is refreshed after every run.
        /// </summary>
        public Surface ExecuteScript(Surface source, PdnRegion region)
        {
            if (Interpreter == null)
                return null;

            Surface result = null;
            int errorCount;
            lock (Interpreter)
            {
                Interpreter.Region = region;
                Interpreter.Source = source;
                result = Interpreter.Eval() as Surface;
                errorCount = Interpreter.Errors.Count;
                if (errorCount > 0)
                {
                    result = null;
                    ScriptError = Interpreter.Errors[0].Message;
                    ScriptErrorPos = Interpreter.Errors[0].Position;
                }
            }

            if (errorCount == 0 && isDirty)
            {
                if (this.InvokeRequired)
                    this.Invoke((MethodInvoker)SaveState);
                else
                    SaveState();
            }

            if (this.InvokeRequired)
                this.Invoke((MethodInvoker)UpdateInterpreterStatus);
            else
                UpdateInterpreterStatus();
            
            return result;
        }


        /// <summary>
        /// For a statement starting with VAR the target name sits in the second child; otherwise it
        /// sits in the first. Duplicate names are kept. The variable completion list is then
        /// rebuilt from Variable tokens, deduplicated and sorted together with "source".
        /// </summary>
        private void UpdateVariables(Interpreter tree)
        {
            AssignedVars = new List<string>();
            AssignedVars.Add("source");
            List<ParseNode> assignments = tree.FindTokens(TokenType.AssignStatement);
            string varname;
            foreach (ParseNode assignment in assignments)
            {
                if (assignment.Nodes[0].Token.Type == TokenType.VAR)
                    varname = assignment.Nodes[1].Nodes[0].Token.Text;
                else
                    varname = assignment.Nodes[0].Nodes[0].Token.Text;
                AssignedVars.Add(varname);
            }

            {
                List<ParseNode> nameVariables = tree.FindTokens(TokenType.Variable);
                nameVariables.RemoveAt(0);
                var distinct_vars = new List<string>();
                distinct_vars.Add("source");
                foreach (ParseNode nameVar in nameVariables)
                {
                    if (!distinct_vars.Contains(nameVar.Nodes[0].Token.Text))
                        distinct_vars.Add(nameVar.Nodes[0].Token.Text);
                }
                distinct_vars.Sort();
                this.autoCompleteVariables.WordList.Items.Clear();
                this.autoCompleteVariables.WordList.Items.AddRange(distinct_vars.ToArray());
            }
        }

        /// <summary>
        /// KeyPress comes between KeyDown and KeyUp, so KeyUp sees the character typed by the same
        /// keystroke.
        /// </summary>
        private void rtScript_KeyPress(object sender, KeyPressEventArgs e)
        {
            lastKeyChar = e.KeyChar;
        }

        /// <summary>
        /// After '.', the text is reparsed and the token before the caret is looked up as NUMBER
        /// first. Typing "1." therefore finds a NUMBER and opens nothing, while an assigned
        /// variable or a call opens the method list. After '(', a call to a known effect shows its
        /// parameters under the name. ')' hides that hint.
        /// </summary>
        private void rtScript_KeyUp(object sender, KeyEventArgs e)
        {
            lock (Interpreter)
            {
                if (lastKeyChar == '.')
                {
                    this.Interpreter = (Interpreter)parser.Parse(rtScript.Text, Interpreter.Reset());
                    ParseNode node = Interpreter.FindTokenPos(TokenType.NUMBER, this.rtScript.SelectionStart - 1);
                    if (node == null)
                        node = Interpreter.FindTokenPos(TokenType.Variable, this.rtScript.SelectionStart - 1);
                    if (node == null)
                        node = Interpreter.FindTokenPos(TokenType.FunctionCall, this.rtScript.SelectionStart - 1);

                    if (node == null || node.Nodes.Count == 0 || (node.Token.Type != TokenType.Variable && node.Token.Type != TokenType.FunctionCall))
                        return;

                    UpdateVariables(this.Interpreter);

                    if (node.Token.Type == TokenType.Variable)
                    {
                        string varname = node.Nodes[0].Token.Text;
                        if (!AssignedVars.Contains(varname))
                            return;
                    }

                    this.autoCompleteMethods.Display();
                }
                else if (lastKeyChar == '(')
                {
                    this.Interpreter = (Interpreter)parser.Parse(rtScript.Text, Interpreter.Reset());
                    ParseNode func_call = Interpreter.FindTokenPos(TokenType.FunctionCall, this.rtScript.SelectionStart);
                    if (func_call == null || func_call.Nodes.Count < 2)
                        return;

                    if (func_call.Nodes[0].Token.Type != TokenType.IDENTIFIER)
                        return;

                    ParseNode func_name = func_call.Nodes[0];
                    string func = func_name.Token.Text;
                    var se = EffectFactory.ScriptEffects.FirstOrDefault(sf => sf.Name == func);
                    if (se != null)
                    {
                        Point pos = rtScript.GetPositionFromCharIndex(func_name.Token.StartPos);
                        // Moves the hint 18 pixels below the top of the function name.
                        pos.Y += 18;
                        string tooltip = "";
                        foreach (Property p in se.Defaults)
                        {
                            tooltip += p.Name + " : " + TooltipType(p) + ", ";
                        }
                        // With no defaults the hint reads "Name()"; otherwise the trailing run of
                        // ',' and ' ' is trimmed, giving for example "Name(a : int, b : double)".
                        if (se.Defaults.Count == 0)
                            tooltip = "";
                        tooltip = se.Name + "(" + tooltip.TrimEnd(", ".ToArray()) + ")";
                        toolTipError.Show(tooltip, rtScript, pos);
                    }
                }
                else if (lastKeyChar == ')')
                {
                    toolTipError.Hide(rtScript);
                }

            }
        }

        /// <summary>
        /// Maps a property's class to a short type name for the hint, and the first match wins. A
        /// property whose default value is a Surface reads "Surface", and any other kind reads
        /// "NotSupported".
        /// </summary>
        private string TooltipType(Property p)
        {
            if (p is Int32Property)
            {
                return "int";
            }
            if (p is DoubleProperty)
            {
                return "double";
            }
            if (p is StringProperty)
            {
                return "string";
            }
            if (p is DoubleVectorProperty)
            {
                return "[double, double]";
            }
            if (p is DoubleVector3Property)
            {
                return "[double, double, double]";
            }
            if (p is BooleanProperty)
            {
                return "bool";
            }
            if (p is StaticListChoiceProperty)
            {
                return "enum";
            }
            if (p != null && p.DefaultValue is Surface)
            {
                return "Surface";
            }
            return "NotSupported";
        }

        private void rtScript_KeyDown(object sender, KeyEventArgs e)
        {
            Console.WriteLine(e.KeyData);
            // Clearing this lets keys that type nothing, such as arrows or F6, reach KeyUp with
            // '\0' and trigger no completion.
            lastKeyChar = '\0';
            // Up, Down, Enter and Escape navigate or close a completion list, so the parameter
            // tooltip is hidden as well.
            if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down || e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
            {
                toolTipError.Hide(rtScript);
            }
            
            if (e.KeyCode == Keys.F6)
            {
                TryApply();
            }
        }

        private void rtScript_TextChanged(object sender, EventArgs e)
        {
            // Showing a function's text is no edit of it.
            if (!isSelectingFunction)
                isDirty = true;
        }

        private void functionsComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            Function function = (Function)this.functionsComboBox.SelectedItem;
            SelectFunction(function);
        }

        /// <summary>
        /// Before switching, it stores the editor text into the function being left, so edits are
        /// kept in memory. It then loads the new text, colours it, and clears undo so that undo
        /// cannot bring back the other function's text. Finally it validates the new text. Setting
        /// SelectedItem raises the combo event, which re-enters here and returns at the guard.
        /// </summary>
        private void SelectFunction(Function function)
        {
            if (isSelectingFunction)
                return;
            isSelectingFunction = true;

            if (EditorState.Function != function)
                EditorState.Function.Script = this.rtScript.Text;
            EditorState.Function = function;
            this.functionsComboBox.SelectedItem = function;
            rtScript.Text = EditorState.Function.Script;
            this.highlighter.HighlightText();
            highlighter.ClearUndo();
            TryApply();

            isSelectingFunction = false;
        }

        /// <summary>
        /// Each item click on the strip is handled as a request for a new function.
        /// </summary>
        private void menuStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            AddNewFunction();
        }

        /// <summary>
        /// The new function gets the next free name and is inserted in sorted order. Selecting it
        /// stores the current editor text into the previous function first.
        /// </summary>
        private void AddNewFunction()
        {
            Function function = EditorState.Script.CreateFunction();
            RefreshFunctionList();
            // The new function is a change to the script, though showing it is no edit.
            isDirty = true;
            SelectFunction(function);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && components != null)
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
            }
            catch(Exception){}
            
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.rtScript = new RichTextBox();
            this.btnApply = new Button();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.toolTipError = new System.Windows.Forms.ToolTip(this.components);
            this.labelResult = new System.Windows.Forms.Label();
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.undoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.redoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.cutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.newScriptMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.functionsComboBox = new System.Windows.Forms.ToolStripComboBox();
            this.menuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // rtScript
            // 
            this.rtScript.AcceptsTab = true;
            this.rtScript.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rtScript.Location = new System.Drawing.Point(0, 27);
            this.rtScript.Name = "rtScript";
            this.rtScript.ShowSelectionMargin = true;
            this.rtScript.Size = new System.Drawing.Size(539, 388);
            this.rtScript.BorderStyle = BorderStyle.None;
            this.rtScript.TabIndex = 1;
            this.rtScript.Text = "function Toonify()\n{\n\tvar blur = source.GaussianBlur(20);\n\tvar dst = blur.Blend(src, \"Darken\", 255);\n\t\n\treturn dst;\n}\n\n";
            this.rtScript.WordWrap = false;
            this.rtScript.TextChanged += new EventHandler(this.rtScript_TextChanged);
            this.rtScript.KeyDown += new KeyEventHandler(this.rtScript_KeyDown);
            this.rtScript.KeyPress += new KeyPressEventHandler(this.rtScript_KeyPress);
            this.rtScript.KeyUp += new KeyEventHandler(this.rtScript_KeyUp);
            this.rtScript.DetectUrls = false;
            // 
            // btnApply
            // 
            this.btnApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnApply.Location = new System.Drawing.Point(455, 421);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size(75, 23);
            this.btnApply.TabIndex = 4;
            this.btnApply.Text = "Apply (F6)";
            this.btnApply.UseVisualStyleBackColor = true;
            this.btnApply.Click += new EventHandler(this.btnApply_Click);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.Location = new System.Drawing.Point(293, 421);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(374, 421);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // toolTipError
            // 
            this.toolTipError.UseFading = false;
            // 
            // labelResult
            // 
            this.labelResult.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelResult.AutoSize = true;
            this.labelResult.Location = new System.Drawing.Point(10, 427);
            this.labelResult.Name = "labelResult";
            this.labelResult.Size = new System.Drawing.Size(38, 13);
            this.labelResult.TabIndex = 6;
            this.labelResult.Text = "Ready";
            // 
            // menuStrip
            // 
            this.menuStrip.Items.AddRange(new ToolStripItem[] {
            this.editToolStripMenuItem,
            this.newScriptMenuItem,
            this.functionsComboBox});
            this.menuStrip.Location = new System.Drawing.Point(0, 0);
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.ShowItemToolTips = true;
            this.menuStrip.Size = new System.Drawing.Size(538, 27);
            this.menuStrip.TabIndex = 7;
            this.menuStrip.Text = "menuStrip";
            this.menuStrip.ItemClicked += new ToolStripItemClickedEventHandler(this.menuStrip_ItemClicked);
            // 
            // editToolStripMenuItem
            // 
            this.editToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.undoToolStripMenuItem,
            this.redoToolStripMenuItem,
            this.toolStripMenuItem1,
            this.cutToolStripMenuItem,
            this.copyToolStripMenuItem,
            this.pasteToolStripMenuItem});
            this.editToolStripMenuItem.Name = "editToolStripMenuItem";
            this.editToolStripMenuItem.Size = new System.Drawing.Size(39, 23);
            this.editToolStripMenuItem.Text = "&Edit";
            this.editToolStripMenuItem.Visible = false;
            // 
            // undoToolStripMenuItem
            // 
            this.undoToolStripMenuItem.Name = "undoToolStripMenuItem";
            this.undoToolStripMenuItem.Size = new System.Drawing.Size(103, 22);
            this.undoToolStripMenuItem.Text = "&Undo";
            // 
            // redoToolStripMenuItem
            // 
            this.redoToolStripMenuItem.Name = "redoToolStripMenuItem";
            this.redoToolStripMenuItem.Size = new System.Drawing.Size(103, 22);
            this.redoToolStripMenuItem.Text = "&Redo";
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(100, 6);
            // 
            // cutToolStripMenuItem
            // 
            this.cutToolStripMenuItem.Name = "cutToolStripMenuItem";
            this.cutToolStripMenuItem.Size = new System.Drawing.Size(103, 22);
            this.cutToolStripMenuItem.Text = "Cu&t";
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.Size = new System.Drawing.Size(103, 22);
            this.copyToolStripMenuItem.Text = "&Copy";
            // 
            // pasteToolStripMenuItem
            // 
            this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
            this.pasteToolStripMenuItem.Size = new System.Drawing.Size(103, 22);
            this.pasteToolStripMenuItem.Text = "&Paste";
            // 
            // newScriptMenuItem
            // 
            this.newScriptMenuItem.Alignment = ToolStripItemAlignment.Right;
            this.newScriptMenuItem.AutoToolTip = true;
            this.newScriptMenuItem.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.newScriptMenuItem.Image = Resources.PDNScriptor16new;
            this.newScriptMenuItem.Margin = new Padding(0,0,4,0);
            this.newScriptMenuItem.Name = "newScriptMenuItem";
            this.newScriptMenuItem.Size = new System.Drawing.Size(28, 23);
            this.newScriptMenuItem.Text = "toolStripMenuItem2";
            this.newScriptMenuItem.ToolTipText = "Add new function";
            // 
            // functionsComboBox
            // 
            this.functionsComboBox.Alignment = ToolStripItemAlignment.Right;
            this.functionsComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.functionsComboBox.Margin = new Padding(1,0,4,0);
            this.functionsComboBox.Name = "functionsComboBox";
            this.functionsComboBox.Size = new System.Drawing.Size(221, 23);
            this.functionsComboBox.SelectedIndexChanged += new EventHandler(this.functionsComboBox_SelectedIndexChanged);
            // 
            // PDNScriptEditorDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(538, 450);
            this.Controls.Add(this.labelResult);
            this.Controls.Add(this.btnApply);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.rtScript);
            this.Controls.Add(this.menuStrip);
            this.Location = new System.Drawing.Point(0, 0);
            this.MainMenuStrip = this.menuStrip;
            this.MinimumSize = new System.Drawing.Size(400, 220);
            this.Name = "PDNScriptEditorDialog";
            this.Text = "Paint.Net Scriptor by Sam Example";
            this.Load += new EventHandler(this.PDNScriptEditorDialog_Load);
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private IContainer components;
        private RichTextBox rtScript;
        private Button btnApply;
        private Button btnOK;
        private Button btnCancel;
        /// <summary>
        /// Used both for the full error text on the status label and for parameter hints over the
        /// editor.
        /// </summary>
        private System.Windows.Forms.ToolTip toolTipError;
        private System.Windows.Forms.Label labelResult;
        private System.Windows.Forms.MenuStrip menuStrip;
        private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem undoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem redoToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem cutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pasteToolStripMenuItem;
    }
}
