// Replacement for MonoGame's effect compiler (mgfxc), which needs Wine and cannot run here. It
// writes MonoGame's compiled-effect format (MGFX version 10, as the 3.8.3 runtime reads it) for the
// OpenGL profile only, from an effect written in GLSL. Built with /importer:EffectImporter, which
// reads the file as text. The text:
//   @param <bool|float|vec2|vec3|vec4|mat4|sampler2D> <Name> [default values]
//   @technique <Name>
//   @pass <Name> <vertex shader, or - to keep SpriteBatch's> <fragment shader> [additive]
//   @vertex <Name> or @fragment <Name>, then that shader's GLSL up to the next @ line
// Each shader is prefixed with the parameters as #defines over one vec4 array per stage (MonoGame's
// constant buffers vs_uniforms_vec4 and ps_uniforms_vec4), posFixup in vertex shaders and a
// sampler2D per texture parameter in fragment shaders (texture slots in declaration order).
// Vertex attributes are named by usage and index: attribute vec4 Position0; attribute vec3 Normal0;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;
using Microsoft.Xna.Framework.Graphics;

namespace EffectCompiler
{
    /// <summary>
    /// Unlike MonoGame's EffectProcessor, which compiles HLSL through mgfxc, this one stores the
    /// GLSL as text without compiling or checking it, so a shader error shows only when the OpenGL
    /// driver compiles it at run time.
    /// </summary>
    [ContentProcessor(DisplayName = "GLSL Effect - OpenGL")]
    public class GlslEffectProcessor : ContentProcessor<EffectContent, CompiledEffectContent>
    {
        private class Param
        {
            public string Name;
            public string Type;
            public float[] Values;
            public int Register = -1;
            public int Slot = -1;
        }

        private class Pass
        {
            public string Name;
            public string Vertex;
            public string Fragment;
            public bool Additive;
        }

        private class Shader
        {
            public string Name;
            public bool IsVertex;
            public StringBuilder Code = new StringBuilder();
        }

        public override CompiledEffectContent Process(EffectContent input, ContentProcessorContext context)
        {
            var parameters = new List<Param>();
            var techniques = new List<KeyValuePair<string, List<Pass>>>();
            var shaders = new List<Shader>();
            Shader current = null;
            foreach (string raw in input.EffectCode.Split('\n'))
            {
                string line = raw.TrimEnd('\r');
                if (!line.StartsWith("@"))
                {
                    current?.Code.AppendLine(line);
                    continue;
                }
                string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                current = null;
                switch (w[0])
                {
                    case "@param":
                        var p = new Param { Type = w[1], Name = w[2], Values = new float[Rows(w[1]) * Columns(w[1])] };
                        for (int i = 3; i < w.Length; i++)
                            p.Values[i - 3] = float.Parse(w[i], CultureInfo.InvariantCulture);
                        parameters.Add(p);
                        break;
                    case "@technique":
                        techniques.Add(new KeyValuePair<string, List<Pass>>(w[1], new List<Pass>()));
                        break;
                    case "@pass":
                        techniques.Last().Value.Add(new Pass { Name = w[1], Vertex = w[2], Fragment = w[3], Additive = w.Length > 4 && w[4] == "additive" });
                        break;
                    case "@vertex":
                    case "@fragment":
                        current = new Shader { Name = w[1], IsVertex = w[0] == "@vertex" };
                        shaders.Add(current);
                        break;
                    default:
                        throw new InvalidContentException("Unknown line: " + line, input.Identity);
                }
            }

            int registers = 0;
            int slots = 0;
            foreach (Param p in parameters)
            {
                if (p.Type == "sampler2D")
                    p.Slot = slots++;
                else
                {
                    p.Register = registers;
                    registers += p.Type == "mat4" ? 4 : 1;
                }
            }

            var body = new MemoryStream();
            var writer = new BinaryWriter(body);

            // Constant buffers: the same layout for the vertex (0) and fragment (1) stage.
            var buffered = parameters.Where(p => p.Register >= 0).ToList();
            writer.Write(2);
            foreach (string name in new[] { "vs_uniforms_vec4", "ps_uniforms_vec4" })
            {
                writer.Write(name);
                writer.Write((short)(registers * 16));
                writer.Write(buffered.Count);
                foreach (Param p in buffered)
                {
                    writer.Write(parameters.IndexOf(p));
                    writer.Write((ushort)(p.Register * 16));
                }
            }

            writer.Write(shaders.Count);
            foreach (Shader s in shaders)
            {
                byte[] code = Encoding.ASCII.GetBytes(Prelude(s, parameters, registers) + s.Code);
                writer.Write(s.IsVertex);
                writer.Write(code.Length);
                writer.Write(code);
                var samplers = s.IsVertex ? new List<Param>() : parameters.Where(p => p.Slot >= 0).ToList();
                writer.Write((byte)samplers.Count);
                foreach (Param p in samplers)
                {
                    writer.Write((byte)0); // SamplerType.Sampler2D
                    writer.Write((byte)p.Slot);
                    writer.Write((byte)p.Slot);
                    writer.Write(false); // no sampler state: the device's is used
                    writer.Write(p.Name);
                    writer.Write((byte)parameters.IndexOf(p));
                }
                writer.Write((byte)1);
                writer.Write((byte)(s.IsVertex ? 0 : 1));
                var attributes = s.IsVertex
                    ? Regex.Matches(s.Code.ToString(), @"attribute\s+\w+\s+([A-Za-z]+?)(\d+)\s*;").ToList()
                    : new List<Match>();
                writer.Write((byte)attributes.Count);
                foreach (Match m in attributes)
                {
                    writer.Write(m.Groups[1].Value + m.Groups[2].Value);
                    writer.Write((byte)Enum.Parse<VertexElementUsage>(m.Groups[1].Value));
                    writer.Write(byte.Parse(m.Groups[2].Value));
                    writer.Write((short)0);
                }
            }

            writer.Write(parameters.Count);
            foreach (Param p in parameters)
            {
                bool sampler = p.Type == "sampler2D";
                writer.Write((byte)(sampler ? EffectParameterClass.Object
                    : p.Type == "mat4" ? EffectParameterClass.Matrix
                    : p.Values.Length > 1 ? EffectParameterClass.Vector : EffectParameterClass.Scalar));
                writer.Write((byte)(sampler ? EffectParameterType.Texture2D
                    : p.Type == "bool" ? EffectParameterType.Bool : EffectParameterType.Single));
                writer.Write(p.Name);
                // MonoGame's processor writes each parameter's semantic and annotations from the
                // effect, while here both are always empty.
                writer.Write(""); // semantic
                writer.Write(0); // annotations
                writer.Write((byte)Rows(p.Type));
                writer.Write((byte)Columns(p.Type));
                writer.Write(0); // elements
                writer.Write(0); // struct members
                foreach (float v in p.Values)
                    writer.Write(v);
            }

            writer.Write(techniques.Count);
            foreach (var t in techniques)
            {
                writer.Write(t.Key);
                writer.Write(0);
                writer.Write(t.Value.Count);
                foreach (Pass pass in t.Value)
                {
                    writer.Write(pass.Name);
                    writer.Write(0);
                    writer.Write(ShaderIndex(shaders, pass.Vertex, input));
                    writer.Write(ShaderIndex(shaders, pass.Fragment, input));
                    writer.Write(pass.Additive);
                    // MonoGame's processor takes blend, depth-stencil and rasterizer states from a
                    // pass's render states, while here only an additive blend state can be written
                    // and the other two never are.
                    if (pass.Additive)
                        WriteBlendState(writer, BlendState.Additive);
                    writer.Write(false); // depth-stencil state
                    writer.Write(false); // rasterizer state
                }
            }
            writer.Flush();

            byte[] bodyBytes = body.ToArray();
            var output = new MemoryStream();
            var header = new BinaryWriter(output);
            header.Write(Encoding.ASCII.GetBytes("MGFX"));
            header.Write((byte)10); // format version
            header.Write((byte)0); // OpenGL profile
            header.Write(BitConverter.ToInt32(SHA256.HashData(bodyBytes), 0)); // effect cache key
            header.Write(bodyBytes);
            header.Write(Encoding.ASCII.GetBytes("MGFX"));
            header.Flush();
            return new CompiledEffectContent(output.ToArray());
        }

        private static int Rows(string type)
        {
            return type == "sampler2D" ? 0 : type == "mat4" ? 4 : 1;
        }

        private static int Columns(string type)
        {
            switch (type)
            {
                case "sampler2D": return 0;
                case "vec2": return 2;
                case "vec3": return 3;
                case "vec4":
                case "mat4": return 4;
                default: return 1;
            }
        }

        private static string Prelude(Shader s, List<Param> parameters, int registers)
        {
            var sb = new StringBuilder();
            sb.AppendLine("#ifdef GL_ES");
            sb.AppendLine(s.IsVertex ? "precision highp float;" : "precision mediump float;");
            sb.AppendLine("precision mediump int;");
            sb.AppendLine("#endif");
            string u = s.IsVertex ? "vs_uniforms_vec4" : "ps_uniforms_vec4";
            sb.AppendLine($"uniform vec4 {u}[{registers}];");
            if (s.IsVertex)
                sb.AppendLine("uniform vec4 posFixup;");
            foreach (Param p in parameters)
            {
                string r = $"{u}[{p.Register}]";
                switch (p.Type)
                {
                    case "sampler2D":
                        if (!s.IsVertex)
                            sb.AppendLine($"uniform sampler2D {p.Name};");
                        break;
                    case "mat4":
                        sb.AppendLine($"#define {p.Name} mat4({r}, {u}[{p.Register + 1}], {u}[{p.Register + 2}], {u}[{p.Register + 3}])");
                        break;
                    case "bool":
                        sb.AppendLine($"#define {p.Name} ({r}.x != 0.0)");
                        break;
                    case "float":
                        sb.AppendLine($"#define {p.Name} {r}.x");
                        break;
                    case "vec2":
                        sb.AppendLine($"#define {p.Name} {r}.xy");
                        break;
                    case "vec3":
                        sb.AppendLine($"#define {p.Name} {r}.xyz");
                        break;
                    default:
                        sb.AppendLine($"#define {p.Name} {r}");
                        break;
                }
            }
            return sb.ToString();
        }

        private static int ShaderIndex(List<Shader> shaders, string name, EffectContent input)
        {
            if (name == "-")
                return -1;
            int index = shaders.FindIndex(s => s.Name == name);
            if (index < 0)
                throw new InvalidContentException("No shader named " + name, input.Identity);
            return index;
        }

        private static void WriteBlendState(BinaryWriter writer, BlendState b)
        {
            writer.Write((byte)b.AlphaBlendFunction);
            writer.Write((byte)b.AlphaDestinationBlend);
            writer.Write((byte)b.AlphaSourceBlend);
            writer.Write(b.BlendFactor.R);
            writer.Write(b.BlendFactor.G);
            writer.Write(b.BlendFactor.B);
            writer.Write(b.BlendFactor.A);
            writer.Write((byte)b.ColorBlendFunction);
            writer.Write((byte)b.ColorDestinationBlend);
            writer.Write((byte)b.ColorSourceBlend);
            writer.Write((byte)b.ColorWriteChannels);
            writer.Write((byte)b.ColorWriteChannels1);
            writer.Write((byte)b.ColorWriteChannels2);
            writer.Write((byte)b.ColorWriteChannels3);
            writer.Write(b.MultiSampleMask);
        }
    }
}
