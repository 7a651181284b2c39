/*
 * Drives a logo with a cloth mesh. ConfigureScale bakes the cloth container's world scale into a
 * copy of the cloth mesh and into the cloth's local position, then resets the container's scale to
 * one. OnEnable and OnDisable acquire and release the cloth material from the texture bundle, and
 * OnDestroy destroys the mesh copy.
 */
using UnityEngine;

namespace Braveland.Book3
{
    public class MainMenuLogo : global::MainMenuLogo
    {
        public SkinnedMeshRenderer clothRenderer;
        public Transform clothContainer;
        public Mesh clothMesh;
        public PPTextureBundleBase textureBundle;
        
        private PPMaterial _material;
        private Mesh _newMesh;

        public override void ConfigureScale()
        {
            var logo = transform;
            
            var scale = logo.localScale;
            // An unscaled logo keeps the original mesh; Unity's == on Vector3 compares
            // approximately.
            if (scale == Vector3.one)
            {
                return;
            }
            
            // The container is moved to the logo's parent before lossyScale is read, so the scale
            // taken is the one after this move.
            clothContainer.parent = logo.parent;
            var containerScale = clothContainer.lossyScale;
            
            _newMesh = Object.Instantiate(clothMesh);
            var vertices = _newMesh.vertices;
            for (var i = 0; i < vertices.Length; i++)
            {
                // Set works on the array element in place. Only x and y are scaled: with
                // lossyScale (2, 0.5), a vertex (1, 4, 3) becomes (2, 2, 3).
                vertices[i].Set(vertices[i].x * containerScale.x, vertices[i].y * containerScale.y, vertices[i].z);
            }

            _newMesh.vertices = vertices;
            // Passing true makes the mesh data no longer readable from script after upload.
            _newMesh.UploadMeshData(true);
            clothRenderer.sharedMesh = _newMesh;
            
            var clothTransform = clothRenderer.transform;
            var position = clothTransform.localPosition;
            position.Set(position.x * containerScale.x, position.y * containerScale.y, position.z);
            clothTransform.localPosition = position;
            
            clothContainer.localScale = Vector3.one;
        }
        
        private void OnEnable()
        {
            // A material is acquired only when none is held. OnDisable sets it back to null, so
            // each enable after a disable acquires a new one.
            if (_material == null)
            {
                _material = textureBundle.AcquireMaterial();
            }

            if (clothRenderer)
            {
                clothRenderer.sharedMaterial = _material.material;
            }
        }

        /// <summary>
        /// The material is detached first, then released. The mesh copy stays on the renderer
        /// until OnDestroy, so the cloth still shows when the logo is enabled again.
        /// </summary>
        private void OnDisable()
        {
            if (clothRenderer)
            {
                clothRenderer.sharedMaterial = null;
            }

            if (_material != null)
            {
                _material.Release();
                _material = null;
            }
        }

        private void OnDestroy()
        {
            if (_newMesh)
            {
                Object.DestroyImmediate(_newMesh);
                _newMesh = null;
            }
        }
    }
}
