using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using RalviRel.Algae;
using RalviRel.Algae.Graphics;
using RalviRel.Algae.Resources;
using RalviRel.Fixels.Graphics;
using RalviRel.Fixels.Input;
using System.Xml.Linq;
using RalviRel.Fixels.Cue;

namespace RalviRel.Fixels.World
{
    /// <summary>
    /// Defines a game stage.
    /// </summary>
    public class Stage : IDisposable
    {
        /// <summary>
        /// The storage for the terrain description.
        /// </summary>
        private TerrainDescription terrainDescription = null;

        /// <summary>
        /// The amount of seconds that elapsed since the stage was created.
        /// </summary>
        private float elapsedTime;

        /// <summary>
        /// Maps entity handles to entities.
        /// </summary>
        private Dictionary<EntityHandle, Entity> entities = new Dictionary<EntityHandle, Entity>();

        /// <summary>
        /// Provides entity descriptions.
        /// </summary>
        private Dictionary<EntityHandle, EntityDescriptionData> entityDescriptions = new Dictionary<EntityHandle, EntityDescriptionData>();

        /// <summary>
        /// Stores the next available entity handle.
        /// </summary>
        private int nextEntityHandle = 1;

        /// <summary>
        /// Gets a value that represents whether the stage is loaded or not.
        /// </summary>
        public bool IsLoaded { get; private set; }

        /// <summary>
        /// The game where this state was added on.
        /// </summary>
        public FixelsGame Game { get; private set; }

        /// <summary>
        /// A shortcut to Game.GraphicsDevice.
        /// </summary>
        public GraphicsDevice GraphicsDevice
        {
            get { return Game.GraphicsDevice; }
        }

        /// <summary>
        /// A shortcut to Game.InputManager.
        /// </summary>
        public InputManager InputManager
        {
            get { return Game.InputManager; }
        }

        /// <summary>
        /// Gets the resource manager for this game state.
        /// </summary>
        public ResourceManager Resources { get; private set; }

        /// <summary>
        /// Gets the renderer for this stage.
        /// </summary>
        public RenderManager RenderManager { get; private set; }

        /// <summary>
        /// Gets the map name.
        /// </summary>
        public string MapName { get; private set; }

        /// <summary>
        /// Gets the terrain for this stage.
        /// </summary>
        public Terrain Terrain { get; private set; }

        /// <summary>
        /// Gets the camera for this stage.
        /// </summary>
        public Camera Camera { get; private set; }

        /// <summary>
        /// Creates a game stage on the specified game. Do not call this constructor directly.
        /// </summary>
        /// <param name="game">The game where this stage is created on.</param>
        public Stage(FixelsGame game)
        {
            // Store the game.
            this.Game = game;

            // Create the resource manager.
            this.Resources = new ResourceManager(GraphicsDevice, game.Resources.ResourcePath);

            // Create the render manager.
            this.RenderManager = new RenderManager(GraphicsDevice, Resources);
            // Draw looks up each renderer by type with GetRenderer, so all three must be
            // registered here or Draw fails.
            this.RenderManager.AddRenderer<TerrainRenderer>(new TerrainRenderer(RenderManager));
            this.RenderManager.AddRenderer<VectorRenderer>(new VectorRenderer(RenderManager));
            this.RenderManager.AddRenderer<WaterRenderer>(new WaterRenderer(RenderManager, 64));

            // Create the camera.
            this.Camera = new Camera(this);
        }

        #region Queries

        /// <summary>
        /// Obtains an entity by name.
        /// </summary>
        /// <param name="name">The name of the entity.</param>
        /// <returns>An array of handles for entities with the specified name.</returns>
        public EntityHandle[] GetHandlesByName(string name)
        {
            // Names need not be unique, so every match is returned. An unknown name gives an empty
            // array, not null.
            return entities.Where(e => e.Value.Name == name).Select(e => e.Key).ToArray();
        }

        /// <summary>
        /// Tests whether a specified handle is valid.
        /// </summary>
        /// <param name="handle">A specified entity handle.</param>
        /// <returns>Returns true if the handle is valid. Otherwise returns false.</returns>
        public bool IsHandleValid(EntityHandle handle)
        {
            return entities.ContainsKey(handle);
        }

        /// <summary>
        /// Gets the entity by handle.
        /// </summary>
        /// <param name="handle">A specified entity handle.</param>
        /// <returns>Returns the entity if the handle is valid. Otherwise returns null.</returns>
        public Entity GetEntityByHandle(EntityHandle handle)
        {
            // Checking first lets an unknown or stale handle return null instead of throwing
            // KeyNotFoundException.
            if (IsHandleValid(handle))
                return entities[handle];
            return null;
        }

        /// <summary>
        /// Gets the description data for the specified entity.
        /// </summary>
        /// <param name="handle">An entity handle.</param>
        /// <returns>Returns the entity data if the handle is valid. Otherwise returns null.</returns>
        public EntityDescriptionData GetEntityDataByHandle(EntityHandle handle)
        {
            // Validity is checked against the entity map, which relies on LoadEntities adding a
            // description for every entity it adds. Load unloads everything if that fails partway.
            if (IsHandleValid(handle))
                return entityDescriptions[handle];
            return null;
        }

        #endregion
        #region Loading

        /// <summary>
        /// Loads a map.
        /// </summary>
        /// <param name="map">A name to a map within the Content/Stages folder.</param>
        public void Load(string map)
        {
            // Create a string that will be the path of the map files.
            var path = string.Format("Stages/{0}/", map);

            // Unload if loaded.
            if (IsLoaded)
                Unload();

            // Mark.
            IsLoaded = true;

            // If we encounter any crash while reading files, then unload and mark as unloaded.
            try
            {
                // Load the map information.
                using (Stream stream = Resources.OpenStream(path + "Stage.xml"))
                {
                    // From here, get the root.
                    var document = XDocument.Load(stream);
                    // Stage.xml, Terrain.xml and Spawn.xml are read in that order. A missing file,
                    // root or element throws, and the catch below unloads whatever was already
                    // loaded.
                    LoadMapData(document.Element("stage"));
                }

                // Load the terrain.
                using (Stream stream = Resources.OpenStream(path + "Terrain.xml"))
                {
                    // From here, get the root.
                    var document = XDocument.Load(stream);
                    LoadTerrain(document.Element("terrain"));
                }

                // Load entities.
                using (Stream stream = Resources.OpenStream(path + "Spawn.xml"))
                {
                    // From here, get the root.
                    var document = XDocument.Load(stream);
                    LoadEntities(document.Element("entities"));
                }
            }
            catch
            {
                // If something bad happens, mark the stage as unloaded.
                Unload();
                // Unload does not change IsLoaded, so it is cleared here. IsLoaded was set before
                // the try so that an earlier failed load still triggers Unload on the next call.
                IsLoaded = false;

                // Rethrow it.
                throw;
            }
        }

        /// <summary>
        /// Unloads a map.
        /// </summary>
        private void Unload()
        {
            // Unload all entities.
            foreach (var entity in entities)
                entity.Value.Unload();
            // Entities are unloaded before either map is cleared. Both maps are cleared together
            // so they keep the same set of handles.
            entities.Clear();
            entityDescriptions.Clear();

            // Unload the resources that this state stored.
            Resources.Clear();

            // Unload the terrain buffer.
            if (terrainDescription != null)
            {
                // The terrain buffers are disposed by hand here, separately from Resources.Clear.
                foreach (var buffer in terrainDescription.Buffers)
                    buffer.Dispose();
            }

            // Remove the terrain.
            Terrain = null;
            terrainDescription = null;
            MapName = null;

            // Reset the next entity handle.
            nextEntityHandle = 1;
        }

        /// <summary>
        /// Gets the next entity handle.
        /// </summary>
        /// <returns>The next entity handle.</returns>
        private EntityHandle GetNextEntityHandle()
        {
            // Handles start at 1 and go up by one per entity. Unload resets the counter, so a
            // handle kept across a reload can match a different entity.
            return new EntityHandle(nextEntityHandle++);
        }

        /// <summary>
        /// Loads the map data from the specified XML element.
        /// </summary>
        /// <param name="element">An XML element.</param>
        private void LoadMapData(XElement element)
        {
            MapName = element.Element("name").Value;
        }

        /// <summary>
        /// Loads the terrain from the specified XML element.
        /// </summary>
        /// <param name="element">An XML element.</param>
        private void LoadTerrain(XElement element)
        {
            // Create a terrain definition.
            TerrainDefinition definition = new TerrainDefinition
            {
                Width = int.Parse(element.Attribute("width").Value, CultureInfo.InvariantCulture),
                Height = int.Parse(element.Attribute("height").Value, CultureInfo.InvariantCulture),
                DefaultMaterial = element.Attribute("default-material").Value
            };

            // Create an array of terrain cells.
            TerrainCell[] cells = new TerrainCell[definition.Width * definition.Height];
            // Cells fill the array in document order, for example width 4 and height 3 give 12
            // slots. Extra cell elements throw IndexOutOfRangeException, and missing ones leave
            // default entries.
            var cellElements = element.Elements("cell");
            int i = 0;

            // Loop through all the cell elements.
            foreach (var cellElement in cellElements)
            {
                cells[i++] = new TerrainCell
                {
                    TopRight = float.Parse(cellElement.Attribute("top-right").Value, CultureInfo.InvariantCulture),
                    TopLeft = float.Parse(cellElement.Attribute("top-left").Value, CultureInfo.InvariantCulture),
                    BottomRight = float.Parse(cellElement.Attribute("bottom-right").Value, CultureInfo.InvariantCulture),
                    BottomLeft = float.Parse(cellElement.Attribute("bottom-left").Value, CultureInfo.InvariantCulture),
                    Material = cellElement.Attribute("material").Value
                };
            }

            // Create the terrain.
            Terrain = new Terrain(definition, cells);
            // This description owns the buffers that Unload disposes. Draw hands it to the terrain
            // renderer every frame.
            terrainDescription = Terrain.CreateDescription(GraphicsDevice);
        }

        /// <summary>
        /// Loads entities from the specified XML element.
        /// </summary>
        /// <param name="element">An XML element.</param>
        private void LoadEntities(XElement element)
        {
            // Loop through the entity elements.
            foreach (var entityElement in element.Elements("entity"))
            {
                // Create an entity.
                EntityHandle handle = GetNextEntityHandle();
                // The entity is registered before its description is built and before Load runs,
                // so its handle is already valid during both calls.
                EntityDeserializer deserializer = new EntityDeserializer(entityElement);
                Entity entity = deserializer.Deserialize(handle, this);
                entities.Add(handle, entity);

                // Create the entity description.
                LoadEntityDescriptionData(entityElement, handle);

                // Load the entity.
                entity.Load();
            }
        }

        /// <summary>
        /// Loads entity description data.
        /// </summary>
        /// <param name="element">An XML element.</param>
        /// <param name="handle">An entity handle.</param>
        private void LoadEntityDescriptionData(XElement element, EntityHandle handle)
        {
            // Load the skeleton.
            var name = Type.GetType(element.Attribute("type").Value).Name;
            // Type.GetType returns null for a name it cannot resolve, and .Name then throws. For
            // example, a type named Hero gives the folder "Entities/Hero/".
            var path = string.Format("Entities/{0}/", name);
            Skeleton skeleton;

            // Try to load specific information for this skeleton. If it fails, fall back to the default.
            try { using (var stream = Resources.OpenStream(path + "Skeleton.xml")) skeleton = Cue.Skeleton.FromStream(stream); }
            catch { using (var stream = Resources.OpenStream("Entities/Entity/Skeleton.xml")) skeleton = Cue.Skeleton.FromStream(stream); }

            // Load the description data.
            List<DescriptionData> data = new List<DescriptionData>();
            // Unlike the skeleton, Description.xml has no default, so a missing file makes the
            // whole stage load fail.
            using (var stream = Resources.OpenStream(path + "Description.xml"))
            {
                var document = XDocument.Load(stream);
                var descriptions = document.Element("description").Elements("data");

                // Loop through the descriptions.
                foreach (var description in descriptions)
                {
                    // Get the type and path.
                    var type = Type.GetType(description.Attribute("type").Value);
                    // Data filenames are relative to the entity's own folder.
                    var filename = string.Format("{0}{1}", path, description.Attribute("filename").Value);

                    // If the type is a vector description collection, load it and split it.
                    if (type == typeof(VectorDescriptionCollection))
                    {
                        // Only vector description collections are handled. Data elements of any
                        // other type are skipped.
                        var collection = Resources.Load<VectorDescriptionCollection>(filename);
                        var names = collection.GetNames();

                        // Check if particle.
                        bool isParticle = false;
                        // The attribute is optional and its absence means false. bool.Parse takes
                        // "true" or "false" in any case and throws on anything else.
                        if (description.Attribute("particle-collection") != null)
                            isParticle = bool.Parse(description.Attribute("particle-collection").Value);

                        // Loop through the collection.
                        foreach (var descriptionName in names)
                        {
                            // Create a duplicate.
                            var value = new DescriptionDataWrapper<VectorDescription, VectorRenderer>(collection.GetDescription(descriptionName));

                            // Apply particle settings.
                            if (isParticle)
                                value.Description.World = Matrix.Translation(new Vector3(0.0f, -value.Description.Height, 0.0f));

                            // Set the identifier.
                            value.Identifier = string.Format("{0}/{1}", description.Attribute("id").Value, descriptionName);

                            // Add it to the list.
                            data.Add(value);
                        }
                    }
                }
            }

            // Create the entity description data.
            var entityData = new EntityDescriptionData(handle, this);
            // Each entry's identifier is "id/name", built from the data id and the name within the
            // collection.
            entityData.Load(skeleton, data.ToArray());
            entityDescriptions.Add(handle, entityData);
        }

        #endregion
        #region Updating/Drawing

        /// <summary>
        /// Updates the stage.
        /// </summary>
        /// <param name="delta">The amount of seconds since the last call.</param>
        public void Update(float delta)
        {
            // Advance the elapsed time.
            elapsedTime += delta;

            // Update the stage.
            foreach (var entity in entities)
                entity.Value.Update(delta);

            // Update the camera.
            Camera.Update(delta);

            // Update entity descriptions.
            foreach (var description in entityDescriptions)
                description.Value.Update(delta);
        }

        /// <summary>
        /// Draws the stage.
        /// </summary>
        public void Draw()
        {
            // Retrieve the view matrix and pass it to the render manager.
            Matrix view = Camera.GetMatrix();
            // Renderers read their inputs through these string keys, so the names must match what
            // they look up.
            RenderManager.SetProperty<Matrix>("3D/View", view);

            // Pass the water settings to the render manager.
            RenderManager.SetProperty<Vector2>("3D/Water/Time", new Vector2(elapsedTime / 32.0f));
            // The water covers twice the terrain size and is shifted back by half of it. For a
            // 64x32 terrain the scale is (128, 64) and the offset is (-32, -16). Time runs at 1/32
            // speed, so 64 seconds gives 2.
            RenderManager.SetProperty<Vector2>("3D/Water/Scale", new Vector2(Terrain.Width * 2, Terrain.Height * 2));
            RenderManager.SetProperty<Vector2>("3D/Water/Offset", new Vector2(-Terrain.Width * 0.5f, -Terrain.Height * 0.5f));
            RenderManager.SetProperty<float>("3D/Water/Height", 0.5f);

            // Get the description data and pre-draw it.
            foreach (var description in entityDescriptions)
            {
                var entity = entities[description.Key];
                var data = description.Value;
                // The entity's 2D X and Y become world X and Z, and Height becomes world Y. The
                // scale that follows maps 128 pixels to one unit and flips Y, so 256 pixels become
                // 2 units.
                Matrix world = Matrix.Translation(new Vector3(entity.Position.X, entity.Height, entity.Position.Y));

                // Scale down by the amount of pixel per unit.
                world = world * Matrix.Scale(new Vector3(1.0f / 128.0f, -1.0f / 128.0f, 1.0f / 128.0f));

                // Send the description to the renderer.
                data.PreDraw(entity.Position.Y, world, RenderManager);
            }

            // Add the terrain to the terrain renderer.
            RenderManager.GetRenderer<TerrainRenderer>().AddDescription(terrainDescription);

            // Restore the default states.
            GraphicsDevice.DepthState = DepthState.Default;
            // Device states are reset before rendering. Terrain, water and vectors are then drawn
            // in that order, so later ones draw over earlier ones.
            GraphicsDevice.ColorState = ColorState.Default;
            GraphicsDevice.StencilState = StencilState.Default;

            // Clear the screen.
            Game.GraphicsDevice.Clear(new Color(0.39f, 0.58f, 0.93f));

            // Render the terrain.
            RenderManager.GetRenderer<TerrainRenderer>().Render();

            // Render the water.
            RenderManager.GetRenderer<WaterRenderer>().Render();

            // Render vectors.
            RenderManager.GetRenderer<VectorRenderer>().Render();

            // Call the post draw method on descriptions.
            foreach (var description in entityDescriptions)
                description.Value.PostDraw();
        }

        #endregion
        #region Dispose

        /// <summary>
        /// Releases all resources consumed by this object.
        /// </summary>
        public void Dispose()
        {
            // Unload the map, which releases the entities and terrain buffers.
            Unload();

            // Release resource manager and render manager.
            Resources.Dispose();
            RenderManager.Dispose();
        }

        #endregion
    }
}
