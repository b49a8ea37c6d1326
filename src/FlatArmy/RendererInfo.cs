/*
 * Holds a renderer together with a material in a serializable container, with a name field hidden
 * from the inspector.
 */
using System;
using UnityEngine;

namespace DalriVex.FlatArmy
{
    [Serializable]
    public class RendererInfo
    {
        [HideInInspector]
        public string Name;
        public RendererInfo(Renderer rend, Material mat)
        {
            Renderer = rend;
            Material = mat;
        }
        public Renderer Renderer { get; set; }
        public Material Material { get; set; }
    }
}
