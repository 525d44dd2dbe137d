using UnityEngine;
using System;

/// <summary>
/// Distance levels of a stage-select panel or planet, ordered by increasing range, each with the
/// group it shows. StageSelectController measures the camera depth and switches the groups every
/// frame, so this component only holds the levels.
/// </summary>
public class LOD : MonoBehaviour {
    [Serializable]
    public class Level {
        /// <summary>
        /// Depth along the camera's forward axis from which this level's group is hidden.
        /// </summary>
        public float Range;
        public GameObject Group;
    }

    public Level[] Levels;
}
