using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


using MainComponents;

namespace Managers
{
    /// <summary>
    /// Manager class that loads in and handles all the shader effects in the game
    /// </summary>
    public static class EffectsManager
    {
        #region Engine Important Effects

        /// <summary>
        /// Effect for post-processing that affects the whole screen
        /// </summary>
        public static Effect Postprocessing { get; private set; }

        /// <summary>
        /// Bloom effect for the lighting effect
        /// </summary>
        public static Effect Bloom { get; private set; }

        /// <summary>
        /// Depth effect for the shadow map
        /// </summary>
        public static Effect Depth { get; private set; }

        /// <summary>
        /// Normal effect for the lighting effect
        /// </summary>
        public static Effect Normal { get; private set; }

        /// <summary>
        /// Effect for handling the lighting
        /// </summary>
        public static Effect Lighting { get; private set; }

        #endregion

        #region Utility Effects

        /// <summary>
        /// Basic effect with texture and vertex colour enabled
        /// </summary>
        public static BasicEffect TextEffect { get; private set; }

        #endregion

        #region Loading Method

        private static string EffectPath = "Effect/";

        /// <summary>
        /// Loads in all the shaders.
        /// </summary>
        public static void LoadContent(ContentManager content)
        {
            // All effects must load before any parameter is set below, and GraphicManager.Device,
            // Width and Height must already be valid, so call this only after the graphics device
            // exists.
            Postprocessing = content.Load<Effect>(EffectPath + "PostprocessEffect");
            Bloom=content.Load<Effect>(EffectPath + "Bloom");
            Depth = content.Load<Effect>(EffectPath + "Depth");
            Normal=content.Load<Effect>(EffectPath + "Normal");

            Lighting=content.Load<Effect>(EffectPath + "Lighting");

            TextEffect = new BasicEffect(GraphicManager.Device) { TextureEnabled = true, VertexColorEnabled=true };

            // The resolution is captured once at load time; if the window size changes,
            // ScreenResolution keeps the old size until it is set again.
            Vector2 resolution = new Vector2(GraphicManager.Width, GraphicManager.Height);
            Postprocessing.Parameters["ScreenResolution"].SetValue(resolution);

            Postprocessing.Parameters["EdgeWidth"].SetValue(0.35f);
            Postprocessing.Parameters["EdgeIntensity"].SetValue(0.5f);

            // Alpha blending is the starting technique; SetLightingAlphaBlendingTech restores this
            // same one.
            Lighting.CurrentTechnique = Lighting.Techniques["BasicColorDrawing"];
            Lighting.Parameters["DirectionalLightEnabled"].SetValue(true);
            Lighting.Parameters["LightDirection"].SetValue(new Vector3(1.25f, 1.4f, 0.7f));

            // Specular power and colour are still set even though specular lighting starts
            // disabled, so that enabling it later gives defined values.
            Lighting.Parameters["SpecularLightEnabled"].SetValue(false);

            Lighting.Parameters["SpecularPower"].SetValue(1.6f);
            Lighting.Parameters["SpecularColor"].SetValue(Color.White.ToVector3());

            // Cone angle and falloff get defaults while attenuation is off, for the same reason.
            Lighting.Parameters["AttenuationEnabled"].SetValue(false);
            Lighting.Parameters["ConeAngle"].SetValue(0.5f);
            Lighting.Parameters["LightFalloff"].SetValue(0.5f);

            // The shadow depth bias depends on the runtime platform: "Win32NT" and "Unix" get
            // 0.0060975607, every other platform gets 0.0001 * 39.0625 = 0.00390625.
            if(Settings.Platform == "Win32NT" || Settings.Platform == "Unix")
                Lighting.Parameters["ShadowBias"].SetValue(0.0060975607f);
            else
                Lighting.Parameters["ShadowBias"].SetValue(0.0001f*39.0625f);
            

            Lighting.Parameters["Texture2Enabled"].SetValue(false);

            Lighting.Parameters["ShadowLightDirection"].SetValue(new Vector3(0, 1, 0));

            Bloom.Parameters["BloomIntensity"].SetValue(1.25f);
            Bloom.Parameters["BaseIntensity"].SetValue(1f);
            Bloom.Parameters["BloomSaturation"].SetValue(1f);
            Bloom.Parameters["BaseSaturation"].SetValue(1f);
        }
        #endregion Loading Method

        #region Effect Change Methods

        /// <summary>
        /// Changes the lighting and normal effect to use the correct camera matrix
        /// </summary>
        public static void SetLightingCamera(Camera camera)
        {
            // Normal's technique is chosen on every call, so the camera matrices always go with
            // the NormalDepth pass.
            Normal.CurrentTechnique = Normal.Techniques["NormalDepth"];
            Normal.Parameters["Projection"].SetValue(camera.Projection);
            Normal.Parameters["View"].SetValue(camera.View);

            Lighting.Parameters["Projection"].SetValue(camera.Projection);
            Lighting.Parameters["View"].SetValue(camera.View);
        }
        /// <summary>
        /// Changes lighting effect to alpha blending tech
        /// </summary>
        public static void SetLightingAlphaBlendingTech()
        {
            Lighting.CurrentTechnique = Lighting.Techniques["BasicColorDrawing"];
        }
        /// <summary>
        /// Changes lighting effect to additive tech
        /// </summary>
        public static void SetLightingAdditiveTech()
        {
            Lighting.CurrentTechnique = Lighting.Techniques["BasicColorDrawingAdditive"];
        }
        /// <summary>
        /// Changes lighting effect to draw only bloom
        /// </summary>
        public static void SetLightingDrawBloomOnly(bool draw)
        {
            Lighting.Parameters["DrawOnlyBloom"].SetValue(draw);
        }
        /// <summary>
        /// Changes the depth and lighting effect matrices to use the shadow map ones
        /// </summary>
        public static void SetShadowCamera(Camera camera)
        {
            // The technique is set here as well as in ShadowDepthRendering, so the shadow matrices
            // always match the ShadowDepth pass.
            Depth.CurrentTechnique = Depth.Techniques["ShadowDepth"];
            Depth.Parameters["Projection"].SetValue(camera.ShadowProjection);
            Depth.Parameters["View"].SetValue(camera.ShadowView);

            // Shadows are switched on here and never switched off in this class, so once a shadow
            // camera has been set, later Lighting draws keep sampling ShadowMap. Call
            // SetShadowTarget before drawing lit geometry.
            Lighting.Parameters["ShadowEnabled"].SetValue(true);
            Lighting.Parameters["ShadowProjection"].SetValue(camera.ShadowProjection);
            Lighting.Parameters["ShadowView"].SetValue(camera.ShadowView);
        }
        /// <summary>
        /// Changes the depth effect to the shadow depth
        /// </summary>
        public static void ShadowDepthRendering()
        {
            Depth.CurrentTechnique = Depth.Techniques["ShadowDepth"];
        }
        /// <summary>
        /// Changes the lighting effect to the shadow depth technique
        /// </summary>
        public static void SceneRendering()
        {
            // This selects the Lighting technique named "ShadowDepth", so it only works if
            // Lighting's shader defines a technique with that name; the Depth technique of the
            // same name is a separate one.
            Lighting.CurrentTechnique = Lighting.Techniques["ShadowDepth"];
        }
        /// <summary>
        /// Changes the lighting effect to use the proper shadow map
        /// </summary>
        public static void SetShadowTarget(Texture2D shadow_texture)
        {
            Lighting.Parameters["ShadowMap"].SetValue(shadow_texture);
        }
        /// <summary>
        /// Changes the bloom effect to use the proper bloom target
        /// </summary>
        public static void SetBloomTarget(Texture2D bloom_target)
        {
            Bloom.Parameters["BloomTexture"].SetValue(bloom_target);
        }
        #endregion
    }
}
