/*
 * Plain data describing one load request for LoaderManager. The lists start empty so they can be
 * iterated directly. In nextScenes, entry 0 replaces the open scenes and later entries are added
 * alongside it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Advent.Core {
public class LoaderSettings
    {
        public List<LoaderStep> loaderFunctionsAsync = new List<LoaderStep>();
        public List<LoaderStep> loaderFunctionsSync = new List<LoaderStep>();
        public List<System.Action> loaderPreLoadFunctions = new List<System.Action>();
        public List<System.Action> loaderPostLoadFunctions = new List<System.Action>();
        public string[] nextScenes = new string[] {};
        public Sprite backgroundImage;
        public SceneTransitionType transitionType;
        public bool useAddressables;
    }
}
