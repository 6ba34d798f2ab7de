/*
 * Keeps the game's list of live actors and a fixed catalog of actor types. The catalog is built
 * once, when the manager is constructed: each type's model, animation clips, textures, effect and
 * stats are loaded from the engine's content. A type lookup by name falls back to the first
 * catalog entry, Hero, when nothing matches. updateActors runs each actor's own Update.
 * renderActors skips actors far from the chase camera and advances animation before drawing. The
 * shared engine reference supplies content, the camera and the player actor to all of these steps.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using FenriTro;
using CpuSkinningDataTypes;

namespace FenriTro.Actors
{
    public class ActorManager
    {
        /// <summary>
        /// Supplies the content loader, chase camera and player actor used by setup and rendering.
        /// </summary>
        public EscapeEngine escapeEngine;
        /// <summary>
        /// Live actors, updated and drawn in insertion order. The list must not change while
        /// updateActors or renderActors is looping over it, because List enumeration throws when
        /// the list is modified.
        /// </summary>
        public List<BasicActor> Actors = new List<BasicActor>();
        /// <summary>
        /// Catalog order matters: index 0 is what getActorTypeByName returns for an unknown name.
        /// </summary>
        public List<ActorType> actorTypes = new List<ActorType>();

        public ActorManager(EscapeEngine escapeEngine)
        {
            this.escapeEngine = escapeEngine;
            // Types are loaded here, so escapeEngine.Content must already be able to load assets
            // when the manager is constructed.
            setupActorTypes();
        }
        /// <summary>
        /// Builds two types. Clips are stored by list position, so for Hero index 0 is idle, 1 is
        /// run and 6 is shootboth.
        /// </summary>
        private void setupActorTypes()
        {
            ActorType myActorType = new ActorType();
            myActorType.Name = "Hero";
            myActorType.skinnedModel = escapeEngine.Content.Load<CpuSkinnedModel>("characters/Hero/heroAnimated");
            myActorType.animationClips = new List<AnimationClip>();
            myActorType.animationClips.Add(myActorType.skinnedModel.SkinningData.AnimationClips["idle"]);
            myActorType.animationClips.Add(myActorType.skinnedModel.SkinningData.AnimationClips["run"]);
            myActorType.animationClips.Add(myActorType.skinnedModel.SkinningData.AnimationClips["shootleft"]);
            myActorType.animationClips.Add(myActorType.skinnedModel.SkinningData.AnimationClips["shootright"]);
            myActorType.animationClips.Add(myActorType.skinnedModel.SkinningData.AnimationClips["takedamage"]);
            myActorType.animationClips.Add(myActorType.skinnedModel.SkinningData.AnimationClips["die"]);
            myActorType.animationClips.Add(myActorType.skinnedModel.SkinningData.AnimationClips["shootboth"]);
            myActorType.texture_Bullet = escapeEngine.Content.Load<Texture2D>("Weapons/plasma");
            myActorType.texture_BulletTrail = escapeEngine.Content.Load<Texture2D>("Weapons/plasmaDust1");
            myActorType.texture_BulletShock = escapeEngine.Content.Load<Texture2D>("Weapons/plasmaRing1");
            myActorType.texture_BulletBurst = escapeEngine.Content.Load<Texture2D>("Weapons/plasmaBurst1");
            myActorType.bAdvancedRender = true;
            myActorType.texDiffuse = escapeEngine.Content.Load<Texture2D>("characters/Hero/HeroDiffuse");
            myActorType.texNormal = escapeEngine.Content.Load<Texture2D>("characters/Hero/HeroDiffuseNormal");
            myActorType.normalMapingEffect = escapeEngine.Content.Load<Effect>("characters/Hero/animatedheronormalmapper");
            myActorType.attackHealthDrain = 2;
            myActorType.Stats.attackStrength = 35;
            myActorType.Stats.attackSpeed = 1000;
            myActorType.Stats.maxSpeed = 3.5f;
            myActorType.Stats.health = 50;
            actorTypes.Add(myActorType);

            // Byron has only the idle clip at index 0, uses the enemy bullet textures and, unlike
            // Hero, a light map. Its max speed is zero.
            myActorType = new ActorType();
            myActorType.Name = "Byron";
            myActorType.skinnedModel = escapeEngine.Content.Load<CpuSkinnedModel>("characters/Byron/ByronAnimated");
            myActorType.animationClips = new List<AnimationClip>();
            myActorType.animationClips.Add(myActorType.skinnedModel.SkinningData.AnimationClips["idle"]);
            myActorType.texture_Bullet = escapeEngine.Content.Load<Texture2D>("Weapons/plasmaEnemy");
            myActorType.texture_BulletTrail = escapeEngine.Content.Load<Texture2D>("Weapons/plasmaDustEnemy");
            myActorType.texture_BulletShock = escapeEngine.Content.Load<Texture2D>("Weapons/OrangeRing");
            myActorType.texture_BulletBurst = escapeEngine.Content.Load<Texture2D>("Weapons/plasmaBurstEnemy");
            myActorType.bAdvancedRender = true;
            myActorType.texDiffuse = escapeEngine.Content.Load<Texture2D>("characters/Byron/ByronDiffuse");
            myActorType.texNormal = escapeEngine.Content.Load<Texture2D>("characters/Byron/ByronDiffuseNormal");
            myActorType.texLightMap = escapeEngine.Content.Load<Texture2D>("characters/Byron/ByronDiffuseAmbient");
            myActorType.normalMapingEffect = escapeEngine.Content.Load<Effect>("characters/Byron/animatedbyronnormalmapper");
            myActorType.attackHealthDrain = 0;
            myActorType.Stats.attackStrength = 1;
            myActorType.Stats.health = 100;
            myActorType.Stats.maxSpeed = 000.0f;
            myActorType.Stats.attackSpeed = 1000;
            actorTypes.Add(myActorType);
        }

        public void addNewActor(BasicActor actor)
        {
            this.Actors.Add(actor);
        }

        public ActorType getActorTypeByName (string name)
        {
            foreach (ActorType actorType in this.actorTypes)
            {
                // Both sides are lowered, so "hero" and "HERO" both match Hero. A null name throws
                // before any comparison is made.
                if (name.ToLower() == actorType.Name.ToLower())
                {
                    return actorType;
                }
            }

            // No match returns Hero rather than null, so callers get a type whenever the catalog
            // is non-empty.
            return actorTypes[0];
        }

        public void ClearActors()
        {
            // Removes only the actors; the loaded types stay available for new actors.
            this.Actors.Clear();
        }

        public void updateActors(GameTime gameTime)
        {
            foreach (BasicActor actor in this.Actors)
            {
                actor.Update(gameTime);
            }
        }

        public void renderActors(GameTime gameTime)
        {
            foreach (BasicActor actor in this.Actors)
            {
                // Actors 2000 or more units from the chase camera's position are neither animated
                // nor drawn this frame, so their animation time stands still while they are that
                // far away.
                if (Vector3.Distance(actor.Position, escapeEngine.chaseCam.ChasePosition) < 2000)
                {
                    if (actor.UpdateAnimation)
                    {
                        // The pose is advanced before Render so the drawn frame reflects this
                        // frame's elapsed time.
                        actor.animationPlayer.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);
                        // The extra model's animation advances only when the player actor has this
                        // exact, case-sensitive name. The extra model is still drawn below either
                        // way, holding its last pose otherwise.
                        if (escapeEngine.playerActor.Name == "Edward Duplo")
                        {
                            if (actor.myActorType.extraModel)
                            {
                                actor.extraAnimationPlayer.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);
                            }
                        }
                    }

                    actor.Render(escapeEngine.chaseCam.View, escapeEngine.chaseCam.Projection);
                    if (actor.myActorType.extraModel)
                    {
                        actor.RenderExtraModel(escapeEngine.chaseCam.View, escapeEngine.chaseCam.Projection);
                    }
                }
            }
        }
    }
}
