/*
 * Drives a BasicActor as a small state machine, called from the body's Update each frame. Idle
 * looks for an actor named hero, in any letter case, within sightRange. Pursuing keeps turning the
 * body toward it and switches to Attacking inside attackRange. Attacking turns and fires both
 * weapons whenever the primary is ready, and drops back to Pursuing beyond range. The AI steers
 * only by setting the body's Direction.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace FenriTro.Actors
{
    /// <summary>
    /// a very simple AI.
    /// </summary>
    public class EscapeEngineRobotAI
    {
        public enum mindModeEnum { Idle, Pursuing, Attacking, Fleeing, Dead }

        public EscapeEngine escapeEngine;
        public BasicActor myBody;
        public BasicActor target;


        public float distanceToTarget;
        Vector3 toTarget;
        Vector3 hitPosition;
        float distanceToHit;
        public int sightRange = 1500;
        public int attackRange = 1000;

        public mindModeEnum mindMode = mindModeEnum.Idle;

        public bool bEnemy = false;

        public EscapeEngineRobotAI(EscapeEngine escapeEngine, BasicActor myBody)
        {
            this.escapeEngine = escapeEngine;
            this.myBody = myBody;
        }

        public void Update()
        {
            if (myBody.Health < 1) return;

            // Refreshed before the switch so each state sees the current distance; with no target
            // it keeps its previous value, which starts at 0.
            if (target != null) distanceToTarget = Vector3.Distance(this.myBody.Position, target.Position);

            switch (mindMode)
	        {
		        case mindModeEnum.Idle :
                  lookForTarget();
                    break;
                case mindModeEnum.Pursuing:
                  followTarget();
                    break;
                case mindModeEnum.Attacking:
                    attackTarget();
                    break;
		        case mindModeEnum.Fleeing:
                    fleeTarget();
                    break;
                // Nothing in the game sets Dead or Fleeing, so these run only if another
                // caller sets them.
                case mindModeEnum.Dead:
                    break;
            }




        }

        void lookForTarget()
        {
            //search for hero
            foreach (BasicActor ba in escapeEngine.actorManager.Actors)
            {
                // Setting bEnemy turns the search off. The loop does not stop at a match, so when
                // several actors qualify, the last one in list order becomes the target.
                if (!bEnemy)
                {
                    if (ba.Name.ToLower() == "hero")
                    {
                        if (Vector3.Distance(this.myBody.Position, ba.Position) < sightRange)
                        {
                            target = ba;
                            mindMode = mindModeEnum.Pursuing;
                        }
                    }
                }
            }
        }

        void followTarget()
        {
            // Going out of sight returns to Idle but keeps target, which Idle replaces on its next
            // match.
            if (distanceToTarget > sightRange)
            {
                mindMode = mindModeEnum.Idle;
                return;
            }

            faceTarget();

            if (distanceToTarget > attackRange)
            {
                mindMode = mindModeEnum.Pursuing;
            }
            else
            {
                mindMode = mindModeEnum.Attacking;
            }

        }

        void attackTarget()
        {
            if (this.distanceToTarget > attackRange)
            {
                this.mindMode = mindModeEnum.Pursuing;
            }
            else
            {
                // A dead target is neither faced nor fired at, and the state stays Attacking.
                if (target.Health < 1) return;

                faceTarget();

                //Attack with both weapons at the same time
                if (myBody.PrimaryWeaponReadyToFire())
                {
                    // Both shots are gated on the primary's readiness; the secondary still checks
                    // its own cooldown.
                    myBody.FirePrimaryWeapon();
                    myBody.FireSecondaryWeapon();
                }
            }
        }

        void fleeTarget()
        {
            faceTarget();
            // Faces the target, then turns half a circle (pi) away from it.
            myBody.Direction = myBody.Direction - 3.14159f;
        }

        void faceTarget()
        {
            // Example: a target 10 units along +Z gives getAngle = -pi/2, so Direction is about 0,
            // the facing whose bullets travel along +Z.
            myBody.Direction = -myBody.getAngle(myBody.Position, target.Position) - 1.57f;
        }

    }
}
