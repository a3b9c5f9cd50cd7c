/*
 * Test component that drives the current scene's timeline preview, using the step and group
 * fields, from context-menu entries or the S, P, G and R keys. Each action needs a ProjectEditor
 * on the same GameObject and does nothing while its CurrentScene is null.
 */
using UnityEngine;

using BraraRo.IV;

namespace BraraRo.IV.Test
{
    public class TestTimeline : MonoBehaviour
    {
        public int step;
        public int group;

                [ContextMenu("Play")]
        private void Play()
        {
			if(GetComponent<ProjectEditor>().CurrentScene != null)
			    GetComponent<ProjectEditor>().CurrentScene.SceneData.TimelineData.PreviewSceneStepData(step, group);
        }

        [ContextMenu("stop")]
        private void StopPreview()
        {
            if(GetComponent<ProjectEditor>().CurrentScene != null)
                GetComponent<ProjectEditor>().CurrentScene.SceneData.TimelineData.StopPreview();
        }

        [ContextMenu("Toggle Pause")]
        private void TogglePause()
        {
            if(GetComponent<ProjectEditor>().CurrentScene != null)
                GetComponent<ProjectEditor>().CurrentScene.SceneData.TimelineData.TogglePausePreview();
        }

        [ContextMenu("Reset")]
        private void Reset()
        {
            // Applies the timeline entry at index step. Unity also calls a method named Reset in
            // the editor when the component is added or reset.
            if (GetComponent<ProjectEditor>().CurrentScene != null)
                GetComponent<ProjectEditor>().CurrentScene.SceneData.TimelineData.ApplyTimeline(GetComponent<ProjectEditor>().CurrentScene.SceneData.TimelineData.SceneTimelineData[step]);
        }

        void Update()
        {
            if(Input.GetKeyDown(KeyCode.S))
            {
                StopPreview();
            }
            if (Input.GetKeyDown(KeyCode.P))
            {
                TogglePause();
            }
            if (Input.GetKeyDown(KeyCode.G))
            {
                Play();
            }
            if (Input.GetKeyDown(KeyCode.R))
            {
                Reset();
            }
        }
    }
}
