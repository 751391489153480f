using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace ContentTool;

/// <summary>
/// Packs a plain GLSL vertex + fragment shader pair as an OpenGL MGFX effect, the format that
/// MonoGame.Framework.DesktopGL 3.8.1's Effect constructor reads (MGFX version 10, profile 0 = OpenGL).
///
/// Conventions for the sources (GLSL 1.10 / GLSL ES 1.0, no #version line; MonoGame 3.8.1 passes the
/// text to a 2.1 compatibility context unchanged, so the packer adds the GL_ES precision block itself):
/// - `uniform float|vec2|vec3|vec4|mat4 Name;` (one per line) is an effect parameter. MonoGame uploads
///   one constant buffer per stage as `uniform vec4 vs_uniforms_vec4[N]` / `ps_uniforms_vec4[N]`, so the
///   declaration is replaced by a #define into that array (HLSL-like packing: a value never straddles a
///   vec4, a mat4 takes four). A name declared in both stages is one parameter.
/// - mat4 parameters follow GLSL column-vector math: `Projection * View * World * pos`.
///   EffectParameter.SetValue(Matrix) stores the XNA matrix transposed (column by column); the #define
///   rebuilds it so that the product above equals XNA's pos * World * View * Projection.
/// - `uniform sampler2D|samplerCube Name;` is a texture parameter of the same name; texture and sampler
///   slots follow the order of declaration in the stage.
/// - `attribute ... a_usageN;` names the vertex element: a_position, a_color, a_texcoord0, a_normal, ...
///   (usage names of VertexElementUsage, "texcoord" for TextureCoordinate; trailing digits = index).
/// - The vertex main() is wrapped to apply MonoGame's posFixup uniform afterwards (flip for render
///   targets, half-pixel offset, depth from [0,w] to [-w,w]), as MonoGame's own effects do.
/// The effect has one technique named after the effect with one pass "P0" and no render states.
/// </summary>
static class EffectPacker
{
    public const string ReaderName = "Microsoft.Xna.Framework.Content.EffectReader";

    const int MgfxVersion = 10;
    const byte ProfileOpenGL = 0;

    // EffectParameterClass, EffectParameterType, SamplerType, VertexElementUsage values of MonoGame.
    const byte ClassScalar = 0, ClassVector = 1, ClassMatrix = 2, ClassObject = 3;
    const byte TypeSingle = 3, TypeTexture2D = 7, TypeTextureCube = 9;
    const byte Sampler2D = 0, SamplerCube = 1;

    static readonly string[] Usages =
    [
        "position", "color", "texcoord", "normal", "binormal", "tangent", "blendindices", "blendweight",
        "depth", "fog", "pointsize", "sample", "tessellatefactor",
    ];

    static readonly Regex UniformLine = new(@"^[ \t]*uniform[ \t]+(\w+)[ \t]+(\w+)[ \t]*;[ \t]*(//.*)?$", RegexOptions.Multiline);
    static readonly Regex AttributeLine = new(@"^[ \t]*attribute[ \t]+\w+[ \t]+(\w+)[ \t]*;", RegexOptions.Multiline);
    static readonly Regex MainSignature = new(@"\bvoid[ \t]+main[ \t]*\([ \t]*(void)?[ \t]*\)");
    static readonly Regex LineComment = new(@"//.*$", RegexOptions.Multiline);

    sealed record Parameter(string Name, string GlslType, byte Class, byte Type, int Rows, int Columns);

    sealed record ConstantBuffer(string Name, int SizeInBytes, List<(int Parameter, int Offset)> Members);

    sealed record Sampler(byte Type, int Slot, string Name, int Parameter);

    sealed record Attribute(string Name, byte Usage, int Index);

    sealed class Stage
    {
        public required bool IsVertex;
        public string Glsl = "";
        public int? ConstantBuffer;
        public readonly List<Sampler> Samplers = [];
        public readonly List<Attribute> Attributes = [];
    }

    public static byte[] Pack(string effectName, string vertexSource, string fragmentSource)
    {
        var parameters = new List<Parameter>();
        var constantBuffers = new List<ConstantBuffer>();
        var vertex = Translate(new Stage { IsVertex = true }, vertexSource, parameters, constantBuffers);
        var fragment = Translate(new Stage { IsVertex = false }, fragmentSource, parameters, constantBuffers);

        using var body = new MemoryStream();
        using (var w = new BinaryWriter(body, Encoding.UTF8, leaveOpen: true))
        {
            w.Write(constantBuffers.Count);
            foreach (var cb in constantBuffers)
            {
                w.Write(cb.Name);
                w.Write((short)cb.SizeInBytes);
                w.Write(cb.Members.Count);
                foreach (var (parameter, offset) in cb.Members)
                {
                    w.Write(parameter);
                    w.Write((ushort)offset);
                }
            }

            w.Write(2);
            WriteShader(w, vertex);
            WriteShader(w, fragment);

            w.Write(parameters.Count);
            foreach (var p in parameters) WriteParameter(w, p);

            w.Write(1);                 // techniques
            w.Write(effectName);
            w.Write(0);                 // annotations
            w.Write(1);                 // passes
            w.Write("P0");
            w.Write(0);                 // annotations
            w.Write(0);                 // vertex shader index
            w.Write(1);                 // pixel shader index
            w.Write(false);             // no blend state
            w.Write(false);             // no depth-stencil state
            w.Write(false);             // no rasterizer state

            w.Write("MGFX"u8);          // closing signature, checked by the reader
        }

        // The device caches effects by this key, so it must differ between effects.
        var key = BitConverter.ToInt32(SHA256.HashData(body.ToArray()), 0);

        using var file = new MemoryStream();
        using (var w = new BinaryWriter(file))
        {
            w.Write("MGFX"u8);
            w.Write((byte)MgfxVersion);
            w.Write(ProfileOpenGL);
            w.Write(key);
            w.Write(body.ToArray());
        }
        return file.ToArray();
    }

    static Stage Translate(Stage stage, string source, List<Parameter> parameters, List<ConstantBuffer> constantBuffers)
    {
        var what = stage.IsVertex ? "vertex shader" : "fragment shader";
        source = source.Replace("\r\n", "\n");
        var arrayName = stage.IsVertex ? "vs_uniforms_vec4" : "ps_uniforms_vec4";
        var members = new List<(int Parameter, int Offset)>();
        var cursor = 0; // in floats

        var glsl = UniformLine.Replace(source, m =>
        {
            var (type, name) = (m.Groups[1].Value, m.Groups[2].Value);
            if (type is "sampler2D" or "samplerCube")
            {
                var index = AddParameter(parameters, new Parameter(name, type, ClassObject,
                    type == "sampler2D" ? TypeTexture2D : TypeTextureCube, 0, 0));
                stage.Samplers.Add(new Sampler(type == "sampler2D" ? Sampler2D : SamplerCube, stage.Samplers.Count, name, index));
                return m.Value;
            }

            var (cls, rows, columns) = type switch
            {
                "float" => (ClassScalar, 1, 1),
                "vec2" => (ClassVector, 1, 2),
                "vec3" => (ClassVector, 1, 3),
                "vec4" => (ClassVector, 1, 4),
                "mat4" => (ClassMatrix, 4, 4),
                _ => throw new InvalidDataException($"{what}: uniform type '{type}' of '{name}' is not supported"),
            };
            var size = rows * columns;
            if (size >= 4 || cursor % 4 + size > 4) cursor = (cursor + 3) / 4 * 4;
            var (register, component) = (cursor / 4, cursor % 4);
            cursor += size;
            members.Add((AddParameter(parameters, new Parameter(name, type, cls, TypeSingle, rows, columns)), register * 16 + component * 4));

            string R(int i) => $"{arrayName}[{register + i}]";
            var value = type == "mat4"
                ? "mat4(" + string.Join(", ", "xyzw".SelectMany(c => Enumerable.Range(0, 4).Select(i => $"{R(i)}.{c}"))) + ")"
                : size == 4 ? R(0) : $"{R(0)}.{"xyzw".Substring(component, size)}";
            return $"#define {name} {value}";
        });

        var leftover = LineComment.Replace(glsl, "");
        if (Regex.IsMatch(leftover, @"^[ \t]*uniform\b(?!.*\bsampler)", RegexOptions.Multiline))
            throw new InvalidDataException($"{what}: write each uniform as 'uniform <type> <name>;' on its own line");
        if (Regex.IsMatch(leftover, @"^[ \t]*#[ \t]*version\b", RegexOptions.Multiline))
            throw new InvalidDataException($"{what}: leave out #version (GLSL 1.10 / GLSL ES 1.0 is assumed)");

        if (members.Count > 0)
        {
            stage.ConstantBuffer = constantBuffers.Count;
            constantBuffers.Add(new ConstantBuffer(arrayName, (cursor + 3) / 4 * 16, members));
        }

        var head = new StringBuilder();
        head.Append("#ifdef GL_ES\n")
            .Append(stage.IsVertex ? "precision highp float;\n" : "precision mediump float;\n")
            .Append("precision mediump int;\n#endif\n\n");
        if (members.Count > 0) head.Append($"uniform vec4 {arrayName}[{(cursor + 3) / 4}];\n");

        if (stage.IsVertex)
        {
            foreach (Match m in AttributeLine.Matches(glsl)) stage.Attributes.Add(ParseAttribute(m.Groups[1].Value));
            if (!MainSignature.IsMatch(glsl)) throw new InvalidDataException($"{what}: no 'void main()'");
            head.Append("uniform vec4 posFixup;\n");
            glsl = MainSignature.Replace(glsl, "void effect_main()", 1) + """

                void main()
                {
                    effect_main();
                    gl_Position.y = gl_Position.y * posFixup.y;
                    gl_Position.xy += posFixup.zw * gl_Position.ww;
                    gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;
                }

                """;
        }

        stage.Glsl = head + "\n" + glsl;
        return stage;
    }

    static int AddParameter(List<Parameter> parameters, Parameter p)
    {
        var index = parameters.FindIndex(q => q.Name == p.Name);
        if (index < 0)
        {
            parameters.Add(p);
            return parameters.Count - 1;
        }
        if (parameters[index].GlslType != p.GlslType)
            throw new InvalidDataException($"uniform '{p.Name}' is declared with two types: {parameters[index].GlslType} and {p.GlslType}");
        return index;
    }

    static Attribute ParseAttribute(string name)
    {
        var m = Regex.Match(name, @"^a_([a-z]+?)(\d*)$", RegexOptions.IgnoreCase);
        var usage = m.Success ? Array.IndexOf(Usages, m.Groups[1].Value.ToLowerInvariant()) : -1;
        if (usage < 0)
            throw new InvalidDataException($"attribute '{name}': name it a_<usage><index>, usage one of {string.Join(", ", Usages)}");
        return new Attribute(name, (byte)usage, m.Groups[2].Length > 0 ? int.Parse(m.Groups[2].Value) : 0);
    }

    static void WriteShader(BinaryWriter w, Stage s)
    {
        w.Write(s.IsVertex);
        var code = Encoding.ASCII.GetBytes(s.Glsl);
        w.Write(code.Length);
        w.Write(code);

        w.Write((byte)s.Samplers.Count);
        foreach (var sampler in s.Samplers)
        {
            w.Write(sampler.Type);
            w.Write((byte)sampler.Slot);    // texture slot
            w.Write((byte)sampler.Slot);    // sampler slot
            w.Write(false);                 // no sampler state: the device's SamplerStates apply
            w.Write(sampler.Name);          // GLSL uniform that gets the texture unit
            w.Write((byte)sampler.Parameter);
        }

        w.Write((byte)(s.ConstantBuffer is null ? 0 : 1));
        if (s.ConstantBuffer is int cb) w.Write((byte)cb);

        w.Write((byte)s.Attributes.Count);
        foreach (var a in s.Attributes)
        {
            w.Write(a.Name);
            w.Write(a.Usage);
            w.Write((byte)a.Index);
            w.Write((short)0);              // location, looked up when the program is linked
        }
    }

    static void WriteParameter(BinaryWriter w, Parameter p)
    {
        w.Write(p.Class);
        w.Write(p.Type);
        w.Write(p.Name);
        w.Write("");                        // semantic
        w.Write(0);                         // annotations
        w.Write((byte)p.Rows);
        w.Write((byte)p.Columns);
        w.Write(0);                         // array elements
        w.Write(0);                         // struct members
        if (p.Type != TypeSingle) return;
        for (var i = 0; i < p.Rows * p.Columns; i++)
            w.Write(p.Class == ClassMatrix && i % 5 == 0 ? 1f : 0f); // matrices start as identity
    }
}
