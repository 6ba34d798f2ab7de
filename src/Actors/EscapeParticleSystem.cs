/*
 * Holds a group of sprites spawned at one point and driven frame by frame. Callers fill
 * particleArray. Each Update then advances every particle's position, velocity, scale, rotation
 * and alpha by per-update deltas that are not scaled by elapsed time. Render draws each particle
 * within its life window whose alpha is above zero through the system's own billboard. startTime,
 * taken from the engine's game time at creation, anchors each particle's delayed start and the
 * owner's removal check.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace FenriTro.Actors
{
    public class EscapeParticleSystem
    {
        public class Particle
        {
            public Vector3 position;
            public Vector3 velocity;
            public Vector3 velocityDelta;

            public Vector3 scale;
            public Vector3 scaleDelta;

            public float rotation;
            public float rotationDelta;

            public Color color;

            public float alpha;
            public float alphaDelta;

            /// <summary>
            /// Milliseconds after startTime at which the particle starts, and how long it lasts.
            /// </summary>
            public long lifeStart;
            public long lifeSpan;
            public bool rendered;

            public Texture2D texture;
        }
        EscapeEngine escapeEngine;
        SimpleBillboard simpleBillBoard;
        public Texture2D texture1, texture2, texture3;

        public double startTime;
        /// <summary>
        /// Milliseconds the owner keeps the system before discarding it.
        /// </summary>
        public double totalLifeSpan = 5000;
        public Vector3 position;

        public float distanceFromCamera;

        public List<Particle> particleArray;
        public EscapeParticleSystem(EscapeEngine escapeEngine, Vector3 position)
        {
            particleArray = new List<Particle>();
            this.escapeEngine = escapeEngine;
            this.position = position;
            // If the engine has no game time yet, startTime stays 0.
            if (escapeEngine.gameTime != null)
            {
                startTime = escapeEngine.gameTime.TotalGameTime.TotalMilliseconds;
            }
            SetupTheSystem();
            SetupTheBillboard();
        }
        private void SetupTheSystem()
        {

        }

        private void SetupTheBillboard()
        {
            // Each system builds its own billboard, so every system loads the effect and creates
            // its own quad buffers.
            simpleBillBoard = new SimpleBillboard(escapeEngine);
        }

        public void Update(GameTime gameTime)
        {
            foreach (Particle particle in particleArray)
            {
                // Position moves by the velocity before the velocity changes, so acceleration
                // first shows one update later.
                particle.position += particle.velocity;
                particle.velocity += particle.velocityDelta;

                particle.scale += particle.scaleDelta;

                particle.rotation += particle.rotationDelta;

                particle.alpha += particle.alphaDelta;
                // Alpha is clamped at zero, so a faded particle stays invisible.
                if (particle.alpha < 0)
                {
                    particle.alpha = 0;
                }
                particle.rendered = false;
                // rendered is true only from startTime + lifeStart to startTime + lifeStart +
                // lifeSpan. For lifeStart 50 and lifeSpan 2000 on a system started at 1000 ms,
                // that is 1050 to 3050 ms.
                if (gameTime.TotalGameTime.TotalMilliseconds > startTime + particle.lifeStart)
                {
                    particle.rendered = true;
                }
                if (gameTime.TotalGameTime.TotalMilliseconds > startTime + particle.lifeStart + particle.lifeSpan)
                {
                    particle.rendered = false;
                }
            }
        }
        public void Render(GameTime gameTime)
        {
            foreach (Particle particle in particleArray)
            {
                // A particle is drawn inside its life window while its alpha is above zero.
                if (particle.rendered && particle.alpha > 0)
                {
                    simpleBillBoard.SetTexture(particle.texture);
                    // Scale is cut tenfold: a particle scale of 100 draws the 100-unit quad at
                    // 1000 units.
                    Matrix transform = Matrix.CreateScale(particle.scale * 0.1f) * Matrix.CreateRotationZ(particle.rotation);
                    simpleBillBoard.RenderBillBoard(particle.position,
                    transform, particle.alpha,
                    escapeEngine.chaseCam);
                }
            }
        }
    }
}
