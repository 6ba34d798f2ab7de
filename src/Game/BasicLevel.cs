/*
 * One playable level: its models, the markers read from them (hero spawn, pills, force fields,
 * script switches), the door pads, the level's scripts and sky box. Movement and shots ask it where
 * the floor and the walls are; every ray test goes through EscapeSimpleGeometry's ray/triangle test.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using FenriTro.Actors;
using FenriTro.Map;
using FenriTro.Script;

namespace FenriTro.Game
{
    /// <summary>
    /// The read methods need escapeEngine and their model fields set first, and readScriptEvents
    /// also needs scriptManager and levelFolder. Render reads escapeEngine.playerActor whenever
    /// buttonHelper is set and there are script triggers, so the player must be spawned before
    /// that.
    /// </summary>
    public class BasicLevel
    {
        public EscapeEngine escapeEngine;
        /// <summary>
        /// Joined straight to "scripts/" with no separator added, so it must end in one: a folder
        /// of "Levels/One/" gives script paths such as "Levels/One/scripts/lift.txt".
        /// </summary>
        public string levelFolder;

        public Model fullLevel;
        public Texture2D fullLevelLightMap;
        public Model floorFootPrint;
        public Model model3DCollisionTest;
        public Model playerSpawnAndExit;
        public Model pillsModel;
        public Model pillModel;
        public Model forcefieldsModel;
        public Model glass;
        public Model sciptEventsModel;

        public EscapeEngineScriptManager scriptManager;
        public SkyBox.EscapeSkybox skybox;

        public List<BasicPill> pills = new List<BasicPill>();
        public List<Laser> forcefields = new List<Laser>();
        /// <summary>
        /// Only pads whose Open is false block a floor test in checkPosition; pads are kept in file
        /// order, which getDoorPadByName searches.
        /// </summary>
        public List<doorPad> doorPads = new List<doorPad>();
        /// <summary>
        /// Each pad's triangles as corner triples, made once when the pads are read.
        /// </summary>
        Dictionary<doorPad, List<Vector3>> doorPadTriangles = new Dictionary<doorPad, List<Vector3>>();
        /// <summary>
        /// One trigger per script-switch marker; Render draws a button billboard over each one that
        /// is near the player.
        /// </summary>
        public List<escapeEngineEventTrigger> scriptEvents = new List<escapeEngineEventTrigger>();

        public SoundEffect soundForceFieldOn;
        public SoundEffect soundForceFieldOff;
        public SoundEffect soundComputerSwitch;

        /// <summary>
        /// Null until SetupButtonHelpers runs; Render draws no button markers while it is null.
        /// </summary>
        SimpleBillboard buttonHelper;

        /// <summary>
        /// How far above a tested position the floor ray starts, so a floor a step higher is found.
        /// </summary>
        const float floorRayHeight = 100f;

        /// <summary>
        /// The centre of each mesh's bounding sphere, placed by the mesh's bone.
        /// </summary>
        static List<KeyValuePair<string, Vector3>> readMarkers(Model model)
        {
            Matrix[] transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);
            List<KeyValuePair<string, Vector3>> markers = new List<KeyValuePair<string, Vector3>>();
            foreach (ModelMesh mesh in model.Meshes)
            {
                // The sphere centre is in the mesh's own space, so the absolute transform of its
                // parent bone moves it into model space; marker names are mesh names, and
                // duplicates are all kept.
                markers.Add(new KeyValuePair<string, Vector3>(mesh.Name, Vector3.Transform(mesh.BoundingSphere.Center, transforms[mesh.ParentBone.Index])));
            }
            return markers;
        }

        public void readPlayerSpawnAndExit()
        {
            foreach (KeyValuePair<string, Vector3> marker in readMarkers(playerSpawnAndExit))
            {
                // ToLower makes the match ignore case, so "Spawn" and "SPAWN" both count; other
                // names are skipped, and if several markers match, the position set by the last
                // one stays.
                if (marker.Key.ToLower() == "spawn")
                {
                    escapeEngine.SpawnPlayer();
                    escapeEngine.playerActor.Position = marker.Value;
                }
            }
        }

        public void readPills()
        {
            foreach (KeyValuePair<string, Vector3> marker in readMarkers(pillsModel))
            {
                pills.Add(new BasicPill(marker.Value, 4));
            }
        }

        public void readforcefields()
        {
            Matrix[] transforms = new Matrix[forcefieldsModel.Bones.Count];
            forcefieldsModel.CopyAbsoluteBoneTransformsTo(transforms);
            foreach (ModelMesh mesh in forcefieldsModel.Meshes)
            {
                // Each laser gets its mesh together with that mesh's absolute bone transform.
                forcefields.Add(new Laser(mesh, transforms[mesh.ParentBone.Index]));
            }
            // The force-field and switch sounds are loaded only here, so they stay null in a level
            // that never calls readforcefields.
            soundForceFieldOn = escapeEngine.Content.Load<SoundEffect>("Audio/Sounds/communications");
            soundForceFieldOff = escapeEngine.Content.Load<SoundEffect>("Audio/Sounds/alarm");
            soundComputerSwitch = escapeEngine.Content.Load<SoundEffect>("Audio/Sounds/computer");
        }

        /// <summary>
        /// Reads the door-pad file (EscapeSimpleGeometry's text format); every pad starts closed.
        /// </summary>
        public void ReadDoorPads(string path)
        {
            EscapeSimpleGeometry geometry = new EscapeSimpleGeometry();
            geometry.LoadModel(path);
            foreach (EscapeSimpleGeometry.EscapeSimpleGeometryMesh mesh in geometry.geomtries)
            {
                doorPad pad = new doorPad();
                pad.Name = mesh.Name;
                pad.vertexCount = mesh.vertexCount;
                pad.indexCount = mesh.indexCount;
                // The pad keeps its own copy of the whole vertex list in order, so the file's
                // triangle indices still point at the right corners.
                pad.verticies.AddRange(mesh.verticies);
                List<Vector3> corners = new List<Vector3>();
                foreach (EscapeSimpleGeometry.EscapeSimpleGeometryMesh.Triangle t in mesh.triangles)
                {
                    pad.triangles.Add(new doorPad.Triangle(t.i1, t.i2, t.i3));
                    // Corners are looked up once here, three per triangle, so nearestHit can walk
                    // them in threes during every floor test without indexing the vertices again.
                    corners.Add(pad.verticies[t.i1]);
                    corners.Add(pad.verticies[t.i2]);
                    corners.Add(pad.verticies[t.i3]);
                }
                doorPads.Add(pad);
                doorPadTriangles[pad] = corners;
            }
        }

        public doorPad getDoorPadByName(string name)
        {
            foreach (doorPad pad in doorPads)
            {
                // Both names are lowered, so "Door1" finds a pad read as "door1"; the first such
                // pad in file order wins, and no match gives null.
                if (pad.Name.ToLower() == name.ToLower())
                {
                    return pad;
                }
            }
            return null;
        }

        /// <summary>
        /// No level places a two-piece door, so there is none to find.
        /// </summary>
        public escapeEngineLargeTwoPieceVerticleDoor getDoorByName(string name)
        {
            return null;
        }

        /// <summary>
        /// The billboard marks, while playing, the switches the hero is close enough to use.
        /// </summary>
        public void SetupButtonHelpers()
        {
            buttonHelper = new SimpleBillboard(escapeEngine);
            buttonHelper.SetTexture(escapeEngine.Content.Load<Texture2D>("Weapons/particlepositive"));
        }

        public void readScriptEvents()
        {
            foreach (KeyValuePair<string, Vector3> marker in readMarkers(sciptEventsModel))
            {
                // The marker's mesh name picks the script file: a mesh "lift" in folder
                // "Levels/One/" loads "Levels/One/scripts/lift.txt", started as a switch. The
                // script and its trigger share the marker's position, which Render uses for the
                // button range.
                EscapeEngineScript script = scriptManager.AddScript(levelFolder + "scripts/" + marker.Key + ".txt", EscapeEngineScript.scriptStartType.Switch);
                script.position = marker.Value;
                scriptEvents.Add(new escapeEngineEventTrigger(escapeEngine, marker.Value, script));
            }
        }

        public void SpawnEnemy(string typeName, Vector3 position)
        {
            BasicActor enemy = new BasicActor(escapeEngine);
            // The actor type is looked up by the name that then becomes the actor's Name, and the
            // brain is set before the actor is handed to the actor manager.
            enemy.setActorType(escapeEngine.actorManager.getActorTypeByName(typeName));
            enemy.Name = typeName;
            enemy.Position = position;
            enemy.myBrain = new EscapeEngineRobotAI(escapeEngine, enemy);
            escapeEngine.actorManager.addNewActor(enemy);
        }

        public void Updateforcefields(double playTime)
        {
            foreach (Laser laser in forcefields)
            {
                laser.Update(playTime);
            }
        }

        /// <summary>
        /// Sets the level's directional light on an actor's normal-mapping effect.
        /// </summary>
        public void updateEffect(Effect effect)
        {
            // Normalising (-0.5, -1, -0.3), whose length is about 1.158, gives roughly (-0.432,
            // -0.864, -0.259): a light falling mostly downward.
            effect.Parameters["lightDirection"].SetValue(Vector3.Normalize(new Vector3(-0.5f, -1f, -0.3f)));
            effect.Parameters["lightColor"].SetValue(new Vector4(1f, 1f, 1f, 1f));
        }

        static void drawModel(Model model, Matrix world, Matrix view, Matrix projection, Texture2D texture, float alpha)
        {
            Matrix[] transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);
            foreach (ModelMesh mesh in model.Meshes)
            {
                // The foreach casts each mesh effect to BasicEffect, so every effect on the model
                // must be one.
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    // Bone transform first and world second: each mesh is placed within the model,
                    // then the whole model is moved by world.
                    effect.World = transforms[mesh.ParentBone.Index] * world;
                    effect.View = view;
                    effect.Projection = projection;
                    effect.Alpha = alpha;
                    // With no texture, the effect keeps whatever texture settings it already had;
                    // these effects belong to the model, so a texture set in one draw stays on
                    // them for later draws.
                    if (texture != null)
                    {
                        effect.Texture = texture;
                        effect.TextureEnabled = true;
                    }
                }
                mesh.Draw();
            }
        }

        public void Render(Matrix view, Matrix projection, Vector3 cameraPosition)
        {
            // Only the full level gets the light map; every active pill is drawn from the single
            // pill model, moved to that pill's location.
            drawModel(fullLevel, Matrix.Identity, view, projection, fullLevelLightMap, 1f);
            foreach (BasicPill pill in pills)
            {
                if (pill.active)
                {
                    drawModel(pillModel, Matrix.CreateTranslation(pill.location), view, projection, null, 1f);
                }
            }
            foreach (escapeEngineEventTrigger trigger in scriptEvents)
            {
                // buttonHelper is checked first, so the player's position is read only once the
                // billboard exists; a trigger counts as near when it is under 200 units away, and
                // its billboard floats 60 units above it at half scale.
                if (buttonHelper != null && Vector3.Distance(escapeEngine.playerActor.Position, trigger.Position) < 200f)
                {
                    buttonHelper.RenderBillBoard(trigger.Position + new Vector3(0, 60, 0), Matrix.CreateScale(0.5f), 1f, escapeEngine.chaseCam);
                }
            }
        }

        public void RenderGlass(Matrix view, Matrix projection)
        {
            escapeEngine.GraphicsDevice.BlendState = BlendState.AlphaBlend;
            // DepthRead tests the glass against depth already drawn without writing its own, so
            // glass drawn after the level is hidden behind walls yet hides nothing drawn later.
            // Both states are then set to Default and Opaque, not to what they were before.
            escapeEngine.GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
            drawModel(glass, Matrix.Identity, view, projection, null, 0.3f);
            escapeEngine.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            escapeEngine.GraphicsDevice.BlendState = BlendState.Opaque;
        }

        public void Renderforcefields(Matrix view, Matrix projection)
        {
            // Additive blending makes beams brighten what lies behind them; only lasers that are
            // active and not disabled are drawn.
            escapeEngine.GraphicsDevice.BlendState = BlendState.Additive;
            foreach (Laser laser in forcefields)
            {
                if (laser.bLaserActive && !laser.bDisabled)
                {
                    foreach (BasicEffect effect in laser.myMesh.Effects)
                    {
                        effect.World = laser.world;
                        effect.View = view;
                        effect.Projection = projection;
                    }
                    laser.myMesh.Draw();
                }
            }
            escapeEngine.GraphicsDevice.BlendState = BlendState.Opaque;
        }

        /// <summary>
        /// The model's triangles in world space, read once from its own buffers and kept in its Tag.
        /// </summary>
        static List<Vector3> getTriangles(Model model)
        {
            // Because the cache lives in Tag, later changes to the model's bones never show in the
            // triangles, and a Tag holding any other type is replaced.
            if (model.Tag is List<Vector3>)
            {
                return (List<Vector3>)model.Tag;
            }
            List<Vector3> triangles = new List<Vector3>();
            Matrix[] transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    // The first twelve bytes of each vertex are read as its position, stepping by
                    // the declaration's stride, so Position must come first in the vertex layout.
                    int stride = part.VertexBuffer.VertexDeclaration.VertexStride;
                    Vector3[] positions = new Vector3[part.NumVertices];
                    // VertexOffset counts vertices, so it is multiplied by the stride to give the
                    // byte where this part's vertices begin.
                    part.VertexBuffer.GetData(part.VertexOffset * stride, positions, 0, part.NumVertices, stride);
                    short[] indices = new short[part.PrimitiveCount * 3];
                    // StartIndex times 2 is a byte offset for 16-bit indices, so the index buffer
                    // must hold shorts; PrimitiveCount times 3 gives one index per triangle
                    // corner.
                    part.IndexBuffer.GetData(part.StartIndex * 2, indices, 0, indices.Length);
                    foreach (short index in indices)
                    {
                        // The indices count from this part's first vertex, matching the positions
                        // array read above; every three entries of the flat list make one triangle
                        // in model space.
                        triangles.Add(Vector3.Transform(positions[index], transforms[mesh.ParentBone.Index]));
                    }
                }
            }
            model.Tag = triangles;
            return triangles;
        }

        static float? nearestHit(Ray ray, List<Vector3> triangles)
        {
            float? nearest = null;
            // The list is walked in threes, so its count must be a multiple of three; the smallest
            // distance any triangle reports wins, and null means no triangle was hit.
            for (int i = 0; i < triangles.Count; i += 3)
            {
                Vector3 v1 = triangles[i], v2 = triangles[i + 1], v3 = triangles[i + 2];
                float? hit;
                EscapeSimpleGeometry.RayIntersectsTriangle(ref ray, ref v1, ref v2, ref v3, out hit);
                if (hit != null && (nearest == null || hit < nearest))
                {
                    nearest = hit;
                }
            }
            return nearest;
        }

        /// <summary>
        /// Casts a ray straight down from above position. sample is how far the floor lies below
        /// position (negative when above it), or null when there is no floor; the result is true
        /// only when a floor is found and no closed door pad lies under the position.
        /// </summary>
        public bool checkPosition(Vector3 position, Model model, out float? sample)
        {
            Ray ray = new Ray(position + new Vector3(0, floorRayHeight, 0), Vector3.Down);
            // Nullable arithmetic keeps a miss null. A hit is measured from 100 above, so a hit at
            // 120 gives 20 (floor 20 below), one at 100 gives 0, and one at 70 gives -30 (a step
            // up).
            sample = nearestHit(ray, getTriangles(model)) - floorRayHeight;
            if (sample == null)
            {
                return false;
            }
            foreach (doorPad pad in doorPads)
            {
                if (!pad.Open)
                {
                    // A closed pad blocks the position when the same downward ray meets it
                    // anywhere along the ray, above or below the floor found; sample keeps the
                    // floor distance even when false is returned.
                    if (nearestHit(ray, doorPadTriangles[pad]) != null)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The nearest point where the ray meets the model; a ray that meets nothing ends far along
        /// its direction.
        /// </summary>
        public Vector3 findRayIntersection(Ray ray, Model model)
        {
            float? hit = nearestHit(ray, getTriangles(model));
            if (hit == null)
            {
                // A miss ends 10000 units from ray.Position whatever the direction's length: a
                // direction of length 2 gives 5000, and 5000 times that direction is 10000 units
                // long.
                hit = 10000f / ray.Direction.Length();
            }
            return ray.Position + ray.Direction * hit.Value;
        }
    }
}
