/*
 * Owns every live shot and every short-lived sprite effect. Each Update moves the shots and tests
 * each one against the actors' bodies and against the distance to the wall it was aimed at. When
 * either test ends a shot, Update spawns a hit effect built from that shot's textures. It then
 * advances all effects, and only after that purges flagged shots and expired effects, so no list
 * changes while a loop walks it. Render draws the effects first and then the shots, each as a
 * camera-facing quad, with all shots sharing one billboard.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Design;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace FenriTro.Actors
{
    public class BulletManager
    {
        /// <summary>
        /// Live shots; an entry flagged Remove stays here until the end of the Update that flagged
        /// it.
        /// </summary>
        public List<Bullet> bulletArray;
        ActorManager actorManager;
        SimpleBillboard bulletBillboard;
        EscapeEngine escapeEngine;
        public Texture2D texturePlayerPlasma;
        public Texture2D textureTeleport;
        public Texture2D textureBatteryParticle1;
        public Texture2D textureBatteryParticle2;
        SoundEffect soundDefaultHit;
        List<Bullet> depthSortedBulletList;
        List<EscapeParticleSystem> depthSortedParticleSystemsList;
        /// <summary>
        /// Effects are discarded by time alone: a system goes once game time passes its startTime
        /// plus totalLifeSpan, whatever its particles' own lifespans.
        /// </summary>
        public List<EscapeParticleSystem> EscapeParticleSystems = new List<EscapeParticleSystem>();
        Random rnd = new Random();
        /// <summary>
        /// Reads actorManager from the engine at construction, so the engine must have created its
        /// actor manager before this object is built.
        /// </summary>
        public BulletManager(EscapeEngine escapeEngine)
        {
            actorManager = escapeEngine.actorManager;
            bulletArray = new List<Bullet>();
            this.escapeEngine = escapeEngine;
            bulletBillboard = new SimpleBillboard(escapeEngine);
            texturePlayerPlasma = escapeEngine.Content.Load<Texture2D>("Weapons/plasma");
            textureTeleport = escapeEngine.Content.Load<Texture2D>("Weapons/teleport");
            textureBatteryParticle1 = escapeEngine.Content.Load<Texture2D>("Weapons/particlepositive");
            textureBatteryParticle2 = escapeEngine.Content.Load<Texture2D>("Weapons/particlenegative");
            soundDefaultHit = escapeEngine.Content.Load<SoundEffect>("Audio/Sounds/photon2");
            bulletBillboard.SetTexture(texturePlayerPlasma);
            depthSortedBulletList = new List<Bullet>();
            depthSortedParticleSystemsList = new List<EscapeParticleSystem>();
        }
        public void pSystem_AddPillPickUp(Vector3 position)
        {
            EscapeParticleSystem pSys = new EscapeParticleSystem(escapeEngine, position);
            // Seeded from whole game milliseconds, so two pickups started in the same millisecond
            // scatter identically. The x and z velocities fall in -0.25..0.24 and y in 0..0.24 per
            // update, with 0.01 of upward acceleration added each update.
            Random rnd = new Random((int)escapeEngine.gameTime.TotalGameTime.TotalMilliseconds);

            EscapeParticleSystem.Particle p;
            for (int i = 0; i < 4; i++)
            {
                p = new EscapeParticleSystem.Particle();
                p.position = position + new Vector3(0, 0, 0);
                p.velocity = new Vector3((rnd.Next(50) - 25) * 0.01f, rnd.Next(25) * 0.01f, (rnd.Next(50) - 25) * 0.01f);
                p.velocityDelta = new Vector3(0.0f, 0.01f, 0.0f);
                p.scale = new Vector3(5.0f);
                p.scaleDelta = new Vector3(0.001f);
                p.rotation = 0;
                p.rotationDelta = 0;
                p.color = Color.White;
                p.alpha = 1.0f;
                // At -0.01 per update, a particle fades from 1 to 0 in 100 updates.
                p.alphaDelta = -0.01f;
                p.lifeStart = 0;
                p.lifeSpan = 2000;
                p.texture = textureBatteryParticle1;
                pSys.particleArray.Add(p);
            }
            EscapeParticleSystems.Add(pSys);

        }
        public void pSystem_AddTeleport(Vector3 position)
        {
            EscapeParticleSystem pSys = new EscapeParticleSystem(escapeEngine, position);
            EscapeParticleSystem.Particle p;
            for (int i = 0; i < 10; i++)
            {
                p = new EscapeParticleSystem.Particle();
                // Ten sprites are scattered -25..24 units in x and z and sized 40..49. Each starts
                // 0..99 ms after the system, so they appear staggered.
                p.position = position + new Vector3(rnd.Next(50) - 25, 0, rnd.Next(50) - 25);
                p.velocity = new Vector3(0,0,0);
                p.velocityDelta = new Vector3(0.0f, 0.0f, 0.0f);
                p.scale = new Vector3(40 + rnd.Next(10));
                p.scaleDelta = new Vector3(0.001f);
                p.rotation = 0;
                p.rotationDelta = 0;
                p.color = Color.White;
                p.alpha = 1.0f;
                p.alphaDelta = -0.1f;
                p.lifeStart = rnd.Next(100);
                p.lifeSpan = 2000;
                p.texture = textureTeleport;
                pSys.particleArray.Add(p);
            }
            EscapeParticleSystems.Add(pSys);

        }
        public void pSystem_AddBulletHit(Bullet source, Vector3 position)
        {
            EscapeParticleSystem pSys = new EscapeParticleSystem(escapeEngine, position);
            // Next(-10, 10) returns -10..9 because the upper bound is exclusive.
            Random rnd = new Random((int)escapeEngine.gameTime.TotalGameTime.TotalMilliseconds);
            

            // The first sprite is a half-transparent burst that spins 100 radians per update and
            // fades out after five updates.
            EscapeParticleSystem.Particle p = new EscapeParticleSystem.Particle();

            p.position = position + new Vector3(rnd.Next(-10, 10), rnd.Next(-10, 10), rnd.Next(-10, 10)); ;
            p.velocity = new Vector3(0, 0, 0);
            p.velocityDelta = new Vector3(0.0f, 0.5f, 0.0f);
            p.scale = new Vector3(100.0f);
            p.scaleDelta = new Vector3(0.001f);
            p.rotation = 0;
            p.rotationDelta = 100;
            p.color = Color.White;
            p.alpha = 0.5f;
            p.alphaDelta = -0.1f;
            p.lifeStart = 0;
            p.lifeSpan = 2000;
            p.texture = source.texture_Burst;
            pSys.particleArray.Add(p);



            // The second sprite is a shockwave that grows by 20 per update. Its alpha falls from 1
            // by 0.2 per update, so it is gone at scale 101.
            p = new EscapeParticleSystem.Particle();

            p.position = position + new Vector3(rnd.Next(-10, 10), rnd.Next(-10, 10), rnd.Next(-10, 10));
            p.velocity = new Vector3(0, 0, 0);
            p.velocityDelta = new Vector3(0.0f, 0.0f, 0.0f);
            p.scale = new Vector3(1,1,1);
            p.scaleDelta = new Vector3(20);
            p.rotation = 0;
            p.rotationDelta = 0;
            p.color = Color.White;
            p.alpha = 1.0f;
            p.alphaDelta = -0.2f;
            p.lifeStart = 0;
            p.lifeSpan = 500;
            p.texture = source.texture_ShockWave;
            pSys.particleArray.Add(p);

            EscapeParticleSystems.Add(pSys);
        }
        public void AddBullet(Bullet bullet)
        {
            bulletArray.Add(bullet);
        }
        public void Update(GameTime gameTime)
        {
            // Shots move by elapsed time before they are tested, so each test sees this frame's
            // position.
            foreach (Bullet bullet in bulletArray)
            {
                bullet.updatePosition(gameTime);
                foreach (BasicActor actor in actorManager.Actors)
                {
                    // A shot never hits its own shooter, and actors at zero health or below are
                    // passed through.
                    if (bullet.actorSource != actor)
                    {
                        if (actor.Health > 0)
                        {
                            // Bodies are spheres of radius 50 centred 50 units above the actor's
                            // position. For an actor at (0,0,0) and a shot at (0,80,10), the
                            // distance to (0,50,0) is 31.6, which counts as a hit.
                            if (Vector3.Distance(actor.Position + new Vector3(0, 50, 0), bullet.currentPosition) < 50)
                            {
                                // The shot is only flagged here, and the hit effect is spawned at
                                // the shot's current position.
                                actor.Health -= bullet.energyDrain;
                                bullet.Remove = true;
                                soundDefaultHit.Play();
                                // setup particle system
                                pSystem_AddBulletHit(bullet, bullet.currentPosition);
                                break;
                            }
                        }
                    }
                }

            
                // maxDistance is the distance to the precomputed wall point, so a shot that has
                // passed that point this frame, and hit no body, ends here.
                if (!bullet.Remove && Vector3.Distance(bullet.currentPosition, bullet.startPosition) > bullet.maxDistance)
                {
                    // The wall effect is set back along the path by 100 ms of travel. For a
                    // velocity of (0, 0, 2), it appears 200 units behind where the shot ended.
                    bullet.Remove = true;
                    soundDefaultHit.Play();
                    // setup particle system
                    pSystem_AddBulletHit(bullet, bullet.currentPosition - (bullet.velocity*100));
                }
            }
            foreach (EscapeParticleSystem pSystem in EscapeParticleSystems)
            {
                pSystem.Update(gameTime);
            }
            // Purging after both loops keeps every list unchanged while a foreach walks it, since
            // changing it would throw InvalidOperationException.
            RemoveDeadBullets();
            RemoveDeadParticleSystems();
        }
        private void RemoveDeadParticleSystems()
        {
            for (int i = 0; i < EscapeParticleSystems.Count; i++)
            {
                // After RemoveAt, the next item shifts into index i, so i-- makes the loop test
                // that item instead of skipping it. RemoveDeadBullets uses the same pattern.
                if (escapeEngine.gameTime.TotalGameTime.TotalMilliseconds > EscapeParticleSystems[i].totalLifeSpan + EscapeParticleSystems[i].startTime)
                {
                    EscapeParticleSystems.RemoveAt(i);
                    i--;
                }
            }
        }
        private void RemoveDeadBullets()
        {
            for (int i = 0; i < bulletArray.Count; i++)
            {
                if (bulletArray[i].Remove)
                {
                    
                    bulletArray.RemoveAt(i);
                    i--;
                }
            }
        }
        public void Render(GameTime gameTime)
        {
            // Render particleSystems
            foreach (EscapeParticleSystem pSystem in EscapeParticleSystems)
            {
                // Effects draw before shots. Both use additive blending with depth read only, so
                // the draw order does not change the summed colour.
                pSystem.Render(gameTime);
            }

            foreach (Bullet bullet in bulletArray)
            {
                // The one shared billboard is retextured for each shot. Every frame, each shot
                // gets a new random Z rotation of 0..99 radians and is drawn at 0.8 alpha.
                bulletBillboard.SetTexture(bullet.texture_Bullet);
                bulletBillboard.RenderBillBoard(bullet.currentPosition,
                Matrix.CreateScale(1) * Matrix.CreateRotationZ(rnd.Next(100)), 0.8f,
                escapeEngine.chaseCam);
            }
        }

    }
}
