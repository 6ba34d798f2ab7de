/*
 * Holds what every actor of one kind shares: combat stats, the skinned model and its clips,
 * normal-mapping textures and effect, bullet textures, and an optional second skinned model.
 * BasicActor.setActorType reads it to set health and start animation players.
 */
#region Using Statements
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
#endregion

using CpuSkinningDataTypes;

namespace FenriTro.Actors
{
    public class ActorType
    {
        public struct stats
        {           
            public int health;
            public float maxSpeed;
            /// <summary>
            /// Cooldown in milliseconds between shots of one weapon, compared against the engine's
            /// play time.
            /// </summary>
            public int attackSpeed;
            public int maxAttackRange;
            public int attackStrength;
        }

        public string Name;

        public Texture2D texDiffuse;
        public Texture2D texNormal;
        public Texture2D texLightMap;
        public Effect normalMapingEffect;

        public Texture2D attackTexture;
        
        public stats Stats;

        public bool bAdvancedRender = false;

        /// <summary>
        /// Health a shooter loses per shot fired.
        /// </summary>
        public int attackHealthDrain = 2;

        public CpuSkinnedModel skinnedModel;
        public List<AnimationClip> animationClips;

        public Texture2D texture_Bullet;
        public Texture2D texture_BulletTrail;
        public Texture2D texture_BulletShock;
        public Texture2D texture_BulletBurst;


        public CpuSkinnedModel extraSkinnedModel;
        public List<AnimationClip> extraAnimationClips;
        public Texture2D extraTexDiffuse;
        public Texture2D extraTexNormal;

        /// <summary>
        /// The extra model fields are used only when this is true.
        /// </summary>
        public bool extraModel = false;
    }
}
