using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Engine;

public class RemoteConfig
{
	public bool Loaded { get; set; }
	public bool CancelWebLoad { get; set; }
	public List<Experiment> ExperimentOverrides { get; set; }
	public IEnumerator LoadFromWeb() { throw new NotImplementedException("issue 4"); }
	public void LoadFromDisk() { throw new NotImplementedException("issue 4"); }
}

