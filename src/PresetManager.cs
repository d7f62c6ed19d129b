/*
 * Applies a visual preset by setting the fog color and tinting three shared materials, starting
 * from defaultIndex. SetRandomConfig picks a preset other than the last one applied, and
 * PreviousConfig reports that last one.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class PresetManager : MonoBehaviourSingleton<PresetManager> {
    [SerializeField] private Material waterMat;
    [SerializeField] private Material sewerMat;
    [SerializeField] private Material caveMat;
    [SerializeField] private int defaultIndex;
    [SerializeField] private List<PresetConfig> configs;

    private PresetConfig previousConfig = null;

    public PresetConfig PreviousConfig {
        get {
            // Before any preset has been applied, this reports the default entry if defaultIndex
            // is in range.
            if (previousConfig == null && defaultIndex < configs.Count) {
                return configs[defaultIndex];
            }

            return previousConfig;
        }

        private set {
            previousConfig = value;
        }
    }

    void Awake() {
        MonoBehaviourSingleton<PresetManager>.Instance = this;
    }

    void Start() {
        SetConfigAtIndex(defaultIndex);
    }

    public void SetRandomConfig() {
        var pcList = new List<PresetConfig>();

        for (int i = 0; i < configs.Count; i++) {
            // Excludes the current preset unless it is the only one, so consecutive picks differ
            // when there are two or more.
            if (PreviousConfig != configs[i] || configs.Count == 1)
                pcList.Add(configs[i]);
        }

        SetConfig(pcList[UnityEngine.Random.Range(0, pcList.Count)]);
    }

    void SetConfigAtIndex(int index) {
        // An out-of-range index falls back to a random preset.
        if(index < configs.Count) {
            SetConfig(configs[index]);
        } else {
            SetRandomConfig();
        }
    }

    void SetConfig(PresetConfig cfg) {
        PreviousConfig = cfg;

        RenderSettings.fogColor = cfg.fogColor;

        // These are material assets, so each tint reaches every renderer that shares them.
        waterMat.color = cfg.waterColor;
        sewerMat.SetColor("_TintColor", cfg.sewerColor);
        caveMat.SetColor("_RimColor", cfg.caveRimColor);
    }

    [Serializable]
    public class PresetConfig {
        public Color fogColor;

        public Color waterColor;
        public Color sewerColor;
        public Color caveRimColor;
    }

}
