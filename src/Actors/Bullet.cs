/*
 * Represents a single shot that carries its textures, damage and shooter, and moves in a straight
 * line by velocity times elapsed milliseconds. At construction it asks the current level where a
 * ray along its velocity meets the map. It keeps the distance to that point as the range that
 * BulletManager checks. When a particle system has been attached, it also sheds trail sprites into
 * that system, spaced by play time.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace FenriTro.Actors
{
    public class Bullet
    {
        public Vector3 preDeterminedHitPoint;
        /// <summary>
        /// Distance from startPosition to preDeterminedHitPoint. BulletManager ends the shot once
        /// it has travelled farther than this.
        /// </summary>
        public float maxDistance;
        public Vector3 currentPosition;
        /// <summary>
        /// Measured in units per millisecond: a velocity of (0, 0, 0.5) moves 8 units over a 16 ms
        /// frame.
        /// </summary>
        public Vector3 velocity;
        public Vector3 startPosition;
        public float distanceFromCamera;
        // source
        EscapeEngine escapeEngine;
        public BasicActor actorSource;
        // texture details
        public Texture2D texture_Bullet;
        public Texture2D texture_Trail;
        public Texture2D texture_ShockWave;
        public Texture2D texture_Burst;
        // damage
        public int energyDrain = 1;
        public bool Remove = false;
        Random rnd = new Random();
        public EscapeParticleSystem myParticleSystem;
        // smoke trail particles
        public int trail_ParticleRate = 10;
        double trail_LastNewParticle;

        public Bullet(EscapeEngine escapeEngine, Vector3 velocity, Vector3 position)
        {
            this.escapeEngine = escapeEngine;
            currentPosition = position;
            startPosition = position;
            this.velocity = velocity;
            // Runs during construction, so escapeEngine.currentLevel must be set before any shot
            // is made.
            preCalculateCollisionWithMap();
        }
        public void updatePosition(GameTime gameTime)
        {
            currentPosition += (velocity * (float)gameTime.ElapsedGameTime.TotalMilliseconds);
            updateParticleTrail(escapeEngine.playTimeInMilliseconds);
        }
        private void updateParticleTrail(double gameTime)
        {
            // No trail is emitted until a system has been attached.
            if (myParticleSystem == null)
            {
                return;
            }
            if(trail_LastNewParticle + trail_ParticleRate < gameTime) 
            {
                EscapeParticleSystem.Particle p = new EscapeParticleSystem.Particle();

                p.position = currentPosition + new Vector3(0, 0, 0);
                // The trail sprite drifts at a quarter of the shot's velocity. It is applied once
                // per particle update rather than per millisecond.
                p.velocity = velocity / 4;
                p.velocityDelta = new Vector3(0.0f, 0.01f, 0.0f);
                p.scale = new Vector3(2.5f);
                p.scaleDelta = new Vector3(0.1f);
                p.rotation = rnd.Next(0, 100);
                p.rotationDelta = 0;
                p.color = Color.White;
                p.alpha = 0.5f;
                p.alphaDelta = -0.05f;
                p.lifeStart = 0;
                p.lifeSpan = 2000;
                p.texture = texture_Trail;
                myParticleSystem.particleArray.Add(p);
                trail_LastNewParticle = gameTime;
                
            }
        }
        private void preCalculateCollisionWithMap()
        {
            
            // The ray direction is the velocity itself, not a normalized copy.
            preDeterminedHitPoint = escapeEngine.currentLevel.findRayIntersection(new Ray(currentPosition, velocity), escapeEngine.currentLevel.model3DCollisionTest);
            maxDistance = Vector3.Distance(preDeterminedHitPoint,startPosition);
        }
        public void checkCollisions()
        {
        }
    }
}
