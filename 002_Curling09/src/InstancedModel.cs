/*
 * Builds an instanced model straight from a content stream. The constructor reads the parts and
 * the instance transforms, picks a rendering technique and pushes it to every part. DrawInstances
 * then hands the whole transform array to each part, one draw call per part. Setting Technique
 * re-initializes every part with the new choice.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using dadooGames;

namespace Curling09
{
    public class InstancedModel
    {
        List<InstancedModelPart> modelParts = new List<InstancedModelPart>();
        GraphicsDevice graphicsDevice;
        Matrix[] instanceTransforms;
        InstancingTechnique instancingTechnique;

        public InstancingTechnique Technique
        {
            get
            {
                return instancingTechnique;
            }
            set
            {
                SetInstancingTechnique(value);
            }
        }

        internal InstancedModel(ContentReader input)
        {
            graphicsDevice = GetGraphicsDevice(input);

            // The stream order is fixed: an Int32 part count, that many parts, then a list of
            // matrices. It must match whatever wrote the asset.
            int partCount = input.ReadInt32();

            for (int i = 0; i < partCount; i++)
            {
                modelParts.Add(new InstancedModelPart(input, graphicsDevice));
            }

            instanceTransforms = GetTransforms(input);
            
            // Walks the enum upward from VFetchInstancing to the first technique that
            // IsTechniqueSupported accepts.
            InstancingTechnique technique = InstancingTechnique.VFetchInstancing;

            while (!IsTechniqueSupported(technique))
            {
                technique++;
            }

            SetInstancingTechnique(technique);
        }

        private void SetInstancingTechnique(InstancingTechnique technique)
        {
            instancingTechnique = technique;

            foreach (InstancedModelPart modelPart in modelParts)
            {
                modelPart.Initialize(technique);
            }
        }

        public void DrawInstances(ICameraService camera, LightingModel lightingModel)
        {
            // With no transforms nothing is drawn, so parts are never asked to draw zero
            // instances.
            if (instanceTransforms.Length > 0)
            {
                foreach (InstancedModelPart modelPart in modelParts)
                {
                    modelPart.Draw(instancingTechnique, instanceTransforms, camera, lightingModel);
                }
            }
        }

        bool IsTechniqueSupported(InstancingTechnique technique)
        {
            return true;
        }

        static GraphicsDevice GetGraphicsDevice(ContentReader input)
        {
            IServiceProvider serviceProvider = input.ContentManager.ServiceProvider;
            // The device comes from the content manager's service provider, so the graphics
            // service must be registered before the model loads.
            IGraphicsDeviceService graphicsService = (IGraphicsDeviceService)serviceProvider.GetService(typeof(IGraphicsDeviceService));

            return graphicsService.GraphicsDevice;
        }

        static Matrix[] GetTransforms(ContentReader input)
        {
            return input.ReadObject<List<Matrix>>().ToArray();
        }
    }
}
