/*
 * Draws a sky model centred on the camera, behind everything else. Once loadSkyboxModel has loaded
 * a model, RenderSkybox takes the scene view and drops its translation so only rotation applies.
 * It draws each mesh with depth testing off, then sets depth and sampler state back to the engine
 * defaults.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
#endregion

using FenriTro.Actors;

namespace FenriTro.SkyBox
{
    public class EscapeSkybox
    {
        #region Class-level variables
        EscapeEngine escapeEngine;

        public Model skyboxModel;
        Matrix view;
        Matrix world;
        Matrix projection;    
        #endregion

        #region Public Methods

        public EscapeSkybox(EscapeEngine escapeEngine)
        {
            this.escapeEngine = escapeEngine;

            view = Matrix.CreateLookAt(new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 1, 0));
            // Uses its own projection: a 45 degree field of view, near plane 1, far plane 6000,
            // and the aspect ratio read once from the viewport at construction.
            projection = Matrix.CreatePerspectiveFieldOfView(
                (float)Math.PI/4,
                escapeEngine.GraphicsDevice.Viewport.AspectRatio,
                1.0f, 6000.0f);

            world = Matrix.CreateScale(1.0f);
        }

        public void loadSkyboxModel(string skyboxpath)
        {
            skyboxModel = escapeEngine.Content.Load<Model>(skyboxpath);
        }

        /// <summary>
        /// Render the skybox in its current position.
        /// </summary>
        public void RenderSkybox(Matrix inputView)
        {
            // Without a loaded model nothing is drawn.
            if (skyboxModel == null) return;

            escapeEngine.GraphicsDevice.DepthStencilState = DepthStencilState.None;
            escapeEngine.GraphicsDevice.SamplerStates[0] = SamplerState.LinearClamp;

            Matrix[] transforms = new Matrix[skyboxModel.Bones.Count];
            skyboxModel.CopyAbsoluteBoneTransformsTo(transforms);

            view = inputView;
            // Zeroing the translation row keeps the sky on the camera however far it moves, while
            // rotation still turns it.
            view.M41 = 0;
            view.M42 = 0;
            view.M43 = 0;

            foreach (ModelMesh mesh in skyboxModel.Meshes)
            {

                // Every mesh effect must be a BasicEffect, or the foreach cast throws.
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.AmbientLightColor = new Vector3(1, 1, 1);
                    effect.View = view;
                    effect.Projection = projection;
                    effect.World = world;
                }
                mesh.Draw();
            }

            // Sets Default depth and AnisotropicWrap sampling afterwards, whatever was set before.
            escapeEngine.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            escapeEngine.GraphicsDevice.SamplerStates[0] = SamplerState.AnisotropicWrap;
        }
        #endregion
    }
}
