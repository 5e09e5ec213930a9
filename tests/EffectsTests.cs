/*
 * The test loads every effect and then exercises each one through one of two paths. Check3D
 * handles the mesh effects: it draws one triangle for every pass of each named technique.
 * CheckSprite handles the screen-space effects: it hands the effect to a SpriteBatch and draws a
 * texture through it. Both paths first go through SetAll, which reads each entry's type letter and
 * assigns a value of that type. An assert fails with the effect's name if a parameter or technique
 * is missing. One 1x1 white texture serves as every texture parameter and as the sprite that is
 * drawn.
 */
using System;
using System.IO;
using Managers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Loads the five effects through EffectsManager.LoadContent on a real DesktopGL device (a
    /// display is needed, e.g. Xvfb) from the built content in the test's output folder, sets every
    /// parameter the game sets with the type the game uses, and draws with every technique, which
    /// compiles and links the GLSL.
    /// </summary>
    public class EffectsTests
    {
        // Type letters: b bool, f float, 2/3/4 Vector2/3/4, m Matrix, t Texture2D.
        private static readonly string[] LightingParameters =
        {
            "m World", "m View", "m Projection", "t Texture", "t Texture2", "b TextureEnabled", "b Texture2Enabled",
            "b Texture3Enabled", "f Texture12Blending", "4 TextureColor", "4 Texture2Color", "2 TexXRange",
            "2 TexYRange", "b UseTextureAlpha", "4 DiffuseColor", "3 AmbientColor", "b DirectionalLightEnabled",
            "3 LightDirection", "b PointLightEnabled", "b SpecularLightEnabled", "f SpecularPower", "3 SpecularColor",
            "b AttenuationEnabled", "f ConeAngle", "f LightFalloff", "b BloomEnabled", "b BloomMaskEnabled",
            "t BloomMaskTexture", "b DrawOnlyBloom", "b ShadowEnabled", "t ShadowMap", "m ShadowView",
            "m ShadowProjection", "f ShadowBias", "3 ShadowLightDirection",
        };

        // World, View, Projection and what PlaneStretchable sets on any effect it is drawn with.
        private static readonly string[] DepthParameters =
        {
            "m World", "m View", "m Projection", "t Texture", "b TextureEnabled", "b UseTextureAlpha", "4 TextureColor",
            "b Texture2Enabled", "b Texture3Enabled", "b BloomMaskEnabled",
        };

        [Fact]
        public void EffectsLoadWithEveryNameTheGameUses()
        {
            TestGame.Run(manager =>
            {
                GraphicsDevice device = manager.GraphicsDevice;
                EffectsManager.LoadContent(manager.Game.Content);

                // A single white pixel is enough: it fills every texture slot and gives the sprite
                // pass something to sample.
                var texture = new Texture2D(device, 1, 1);
                texture.SetData(new[] { Color.White });
                // Lighting is checked with three techniques, including the shadow-depth one that
                // Depth also carries.
                Check3D(EffectsManager.Lighting, texture, LightingParameters, "BasicColorDrawing", "BasicColorDrawingAdditive", "ShadowDepth");
                Check3D(EffectsManager.Depth, texture, DepthParameters, "ShadowDepth");
                Check3D(EffectsManager.Normal, texture, new[] { "m World", "m View", "m Projection" }, "NormalDepth");
                CheckSprite(EffectsManager.Bloom, texture,
                    "t BLTexture", "t BloomTexture", "f BloomIntensity", "f BaseIntensity", "f BloomSaturation", "f BaseSaturation");
                CheckSprite(EffectsManager.Postprocessing, texture, "2 ScreenResolution", "f EdgeWidth", "f EdgeIntensity");
            });
        }

        private static void Check3D(Effect effect, Texture2D texture, string[] parameters, params string[] techniques)
        {
            SetAll(effect, texture, parameters);
            // The triangle has normals facing +Z and texture coordinates in 0..1, matching the
            // position, normal and texture vertex layout.
            var triangle = new[]
            {
                new VertexPositionNormalTexture(new Vector3(-1, -1, 0), Vector3.UnitZ, Vector2.Zero),
                new VertexPositionNormalTexture(new Vector3(1, -1, 0), Vector3.UnitZ, Vector2.UnitX),
                new VertexPositionNormalTexture(new Vector3(0, 1, 0), Vector3.UnitZ, Vector2.UnitY),
            };
            foreach (string name in techniques)
            {
                // A name that is not in the collection reads as null here, and the message then
                // names both the effect and the missing technique.
                Assert.True(effect.Techniques[name] != null, effect.Name + " lacks technique " + name);
                effect.CurrentTechnique = effect.Techniques[name];
                foreach (EffectPass pass in effect.CurrentTechnique.Passes)
                {
                    // Apply binds this pass's shaders and parameter values, and it must run before
                    // the draw call that uses them.
                    pass.Apply();
                    effect.GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, triangle, 0, 1);
                }
            }
        }

        private static void CheckSprite(Effect effect, Texture2D texture, params string[] parameters)
        {
            SetAll(effect, texture, parameters);
            var batch = new SpriteBatch(effect.GraphicsDevice);
            // In Deferred mode the sprites are drawn at End, and they go through this effect in
            // place of the SpriteBatch default.
            batch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, effect);
            batch.Draw(texture, Vector2.Zero, Color.White);
            batch.End();
        }

        private static void SetAll(Effect effect, Texture2D texture, string[] parameters)
        {
            foreach (string entry in parameters)
            {
                // The first two characters, the type letter and a space, are dropped, so "m World"
                // looks up "World".
                EffectParameter parameter = effect.Parameters[entry.Substring(2)];
                Assert.True(parameter != null, effect.Name + " lacks parameter " + entry.Substring(2));
                // The default case covers the 't' entries; each one gets the white texture.
                switch (entry[0])
                {
                    // Only the value's type matters here, so the values are fixed: true, 1,
                    // all-ones vectors and the identity matrix.
                    case 'b': parameter.SetValue(true); break;
                    case 'f': parameter.SetValue(1f); break;
                    case '2': parameter.SetValue(Vector2.One); break;
                    case '3': parameter.SetValue(Vector3.One); break;
                    case '4': parameter.SetValue(Vector4.One); break;
                    case 'm': parameter.SetValue(Matrix.Identity); break;
                    default: parameter.SetValue(texture); break;
                }
            }
        }
    }
}
