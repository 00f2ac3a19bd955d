/*
 * Loads one named fragment shader paired with the two-dimensional texture vertex shader, and draws
 * the drawable's screen-space quad through it. On the update side, ApplyState copies the shader
 * and quad into the draw node. Draw then fetches a texture, binds the shader, lets subclasses set
 * uniforms, draws the quad tinted by the draw colour, and unbinds. Subclasses change the texture,
 * shader or uniforms through the virtual hooks.
 */
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Primitives;
using osu.Framework.Graphics.Rendering;
using osu.Framework.Graphics.Shaders;
using osu.Framework.Graphics.Textures;
using osu.Framework.Utils;
using osuTK.Graphics;

namespace osu.Game.Rulesets.Yoso.Graphics.PostProcessing
{
    public abstract class DrawableShader : Drawable
    {
        public IShader Shader { get; protected set; }

        private readonly string shaderName;

        protected DrawableShader(string shaderName)
        {
            this.shaderName = shaderName;
        }

        [BackgroundDependencyLoader]
        private void load(ShaderManager shaders)
        {
            // This runs during background loading, so Shader stays null until loading finishes,
            // and DrawShader skips drawing while it is null.
            Shader = shaders.Load(VertexShaderDescriptor.TEXTURE_2, shaderName);
        }

        protected override DrawNode CreateDrawNode() => CreateShaderDrawNode();

        protected virtual ShaderDrawNode CreateShaderDrawNode() => new ShaderDrawNode(this);
    }

    public class ShaderDrawNode : DrawNode
    {
        private IShader shader;

        protected Quad ScreenSpaceDrawQuad;

        protected new DrawableShader Source => (DrawableShader)base.Source;

        public ShaderDrawNode(DrawableShader source)
            : base(source)
        {
        }

        public override void ApplyState()
        {
            base.ApplyState();

            shader = Source.Shader;
            ScreenSpaceDrawQuad = Source.ScreenSpaceDrawQuad;
        }

        public override void Draw(IRenderer renderer)
        {
            base.Draw(renderer);
            DrawShader(renderer);
        }

        protected virtual void DrawShader(IRenderer renderer)
        {
            Texture texture = GetTextureToDraw(renderer);

            // A null texture, or one that is not yet available, skips the whole draw before any
            // shader is bound.
            if (texture?.Available != true)
                return;

            var drawShader = GetShader();

            if (drawShader is null)
                return;

            drawShader.Bind();

            UpdateUniforms(drawShader, renderer);

            renderer.DrawQuad(texture, ScreenSpaceDrawQuad, DrawColourInfo.Colour);

            drawShader.Unbind();
        }

        /// <summary>
        /// The default is the renderer's white pixel, so the quad is drawn in the draw colour
        /// through the shader.
        /// </summary>
        protected virtual Texture GetTextureToDraw(IRenderer renderer) => renderer.WhitePixel;

        protected virtual IShader GetShader() => shader;

        protected virtual void UpdateUniforms(IShader shader, IRenderer renderer)
        {
        }
    }
}
