/*
 * Builds scripts that all share the one EscapeEngine given at construction, and keeps them in a
 * list. Update walks that list in insertion order and calls ReadScript on each script.
 */
using System.Collections.Generic;
namespace FenriTro.Script
{
    public class EscapeEngineScriptManager
    {
        public List<EscapeEngineScript> scriptList;
        private EscapeEngine escapeEngine;

        public EscapeEngineScriptManager(EscapeEngine escapeEngine)
        {
            this.escapeEngine = escapeEngine;
            scriptList = new List<EscapeEngineScript>();
        }

        public EscapeEngineScript AddScript(string filePath, EscapeEngineScript.scriptStartType startType)
        {

            EscapeEngineScript script = new EscapeEngineScript(filePath, escapeEngine);
            script.scriptStartCondition = startType;
            // Only Immediate scripts are switched on here; scripts with any other start type are
            // added without bScriptActive being set.
            if (startType == EscapeEngineScript.scriptStartType.Immediate)
            {
                script.bScriptActive = true;
            }
            scriptList.Add(script);
            return script;
        }

        public void Update()
        {
            // ReadScript runs for every script, whether or not it was activated. Adding to
            // scriptList during this loop makes the enumerator throw.
            foreach (EscapeEngineScript script in scriptList)
            {
                script.ReadScript();
            }
        }
    }
}
