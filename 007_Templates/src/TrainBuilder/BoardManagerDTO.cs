/*
 * Scale feeds the train build screen; OnboardingManager is skipped by Unity serialization.
 */
using System;
using Advent.Core;
using UnityEngine;

namespace TrainBuilder
{
    public class BoardManagerDTO
    {
        [NonSerialized] public OnboardingManager OnboardingManager;
        public float Scale;
    }
}
