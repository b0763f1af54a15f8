using PaintDotNet;
using PaintDotNet.Effects;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using Xunit;

namespace PDNScript.Tests
{
    public class InterpreterTests
    {
        /// <summary>
        /// Parses the script into an Interpreter as the editor does, and sets it up to run over the
        /// whole source as ExecuteScript does.
        /// </summary>
        private static Interpreter Parse(string script, Surface source)
        {
            var interpreter = new Interpreter();
            new Parser(new Scanner()).Parse(script, interpreter.Reset());
            interpreter.Source = source;
            interpreter.Region = new PdnRegion(new Rectangle(Point.Empty, source.Size));
            return interpreter;
        }

        [Fact]
        public void LevelsMapsEachColourChannelAlongTheGammaCurve()
        {
            Surface source = Images.Pixel(40, 100, 150, 77);

            var result = (Surface)Parse("function L() { return source.Levels(50, 150, 10, 200, 2); }", source).Eval();

            // Blue is below InLow, red at InHigh; green sits halfway, so 10 + 190 * sqrt(0.5).
            // Alpha is copied through.
            Assert.Equal("10,144,200,77", Images.Bgra(result[0, 0]));
            // With every setting left at its default, Levels keeps the image as it is.
            var unchanged = (Surface)Parse("function L() { return source.Levels(); }", source).Eval();
            Assert.Equal("40,100,150,77", Images.Bgra(unchanged[0, 0]));
        }

        [Fact]
        public void BlendPutsTheImageItIsCalledOnOverTheBackdrop()
        {
            Surface source = Images.Pixel(40, 100, 200, 255);
            var dark = (Surface)Parse("function D() { return source.Levels(0, 255, 0, 128, 1); }", source).Eval();

            // Transparency is left out, so it keeps its default, 255.
            var result = (Surface)Parse("function B() { var dark = source.Levels(0, 255, 0, 128, 1); return dark.Blend(source, \"Screen\"); }", source).Eval();

            ColorBgra expected = LayerBlendModeUtil.CreateCompositionOp(LayerBlendMode.Screen, 255).Apply(source[0, 0], dark[0, 0]);
            Assert.Equal(Images.Bgra(expected), Images.Bgra(result[0, 0]));
        }

        [Fact]
        public void BlendsConfigDialogOpens()
        {
            Effect blend = EffectFactory.Create("Blend");

            Assert.NotNull(blend.CreateConfigDialog());
        }

        /// <summary>
        /// Another assembly in the process has a type whose base type cannot be found. The effects
        /// are listed all the same. The list is made once a process, so this runs in a new domain.
        /// </summary>
        [Fact]
        public void EffectsAreListedBesideAnAssemblyWhoseTypesCannotAllLoad()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            var missing = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("Missing"), AssemblyBuilderAccess.Save, folder);
            TypeBuilder baseType = missing.DefineDynamicModule("Missing", "Missing.dll").DefineType("Missing.Base", TypeAttributes.Public);
            baseType.CreateType();
            var broken = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("Broken"), AssemblyBuilderAccess.Save, folder);
            broken.DefineDynamicModule("Broken", "Broken.dll").DefineType("Broken.Derived", TypeAttributes.Public, baseType).CreateType();
            broken.Save("Broken.dll");

            AppDomain domain = AppDomain.CreateDomain("effects", null, AppDomain.CurrentDomain.SetupInformation);
            domain.SetData("broken", Path.Combine(folder, "Broken.dll"));
            domain.DoCallBack(ListEffects);
            var names = (string[])domain.GetData("names");
            AppDomain.Unload(domain);
            Directory.Delete(folder, true);

            Assert.Contains("Levels", names);
            Assert.Contains("Blend", names);
        }

        private static void ListEffects()
        {
            Assembly.LoadFrom((string)AppDomain.CurrentDomain.GetData("broken"));
            AppDomain.CurrentDomain.SetData("names", EffectFactory.ScriptEffects.Select(e => e.Name).ToArray());
        }

        [Fact]
        public void FindsTheInnermostNodeWhoseRangeHoldsThePosition()
        {
            const string script = "function Ab() { return source.Blend(source.Sepia()); }";
            Interpreter interpreter = Parse(script, new Surface(1, 1));

            // The editor looks just before a typed '.' for the image it follows, and at a typed
            // '(' for the call it opens.
            ParseNode image = interpreter.FindTokenPos(TokenType.Variable, script.IndexOf('.'));
            ParseNode call = interpreter.FindTokenPos(TokenType.FunctionCall, script.IndexOf("Sepia") + "Sepia(".Length);

            Assert.Equal("source", image.Nodes[0].Token.Text);
            Assert.Equal("Sepia", call.Nodes[0].Token.Text);
            Assert.Null(interpreter.FindTokenPos(TokenType.NUMBER, script.IndexOf('.')));
        }

        [Theory]
        [InlineData("return source.Blend(other, \"Normal\", 255);", "other is not assigned a value", "other")]
        [InlineData("return source.Swirl();", "Swirl method does not exist", "Swirl")]
        [InlineData("return source.GaussianBlur(1, 2);", "GaussianBlur takes 1 arguments at most", "2")]
        [InlineData("return source.GaussianBlur(\"wide\");", "Radius takes a value of type Int32", "\"wide\"")]
        [InlineData("return source.Blend(source, \"Sideways\");", "Sideways is not a choice of BlendMode", "\"Sideways\"")]
        [InlineData("return source.Blend();", "Blend: (1, 0) is outside the 1x1 surface", "Blend()")]
        [InlineData("return 5.Sepia();", "Unexpected token '.' found. Expected SEMICOLON", ".")]
        public void AnErrorGivesNullAndIsReportedWhereItStands(string statement, string message, string at)
        {
            string script = "function E() { " + statement + " }";
            Surface source = new Surface(2, 2);
            Interpreter interpreter = Parse(script, source);

            Assert.Null(interpreter.Eval());
            ParseError error = interpreter.Errors[0];
            Assert.Equal(message, error.Message);
            Assert.Equal(at, script.Substring(error.Position, error.Length));
        }
    }
}
