/*
 * Writes a texture to disk as a PNG named from the current exercise, a timestamp and the given
 * image name. The folder depends on whether a gp.lock file sits beside the application's data
 * folder: if it does, a fixed folder under the user's AppData/LocalLow is used, otherwise a
 * subfolder of the user's Documents named after the exercise.
 */
using System.IO;
using UnityEngine;

public class TextureExporter : MonoBehaviour
{
    string ImagePrefixe;
    private void ToPNG(Texture2D texture, string imageName)
    {
        if (texture == null) {
            Debug.LogError("Trying to export an empty texture as PNG.");
            return;
        }
        // The timestamp goes down to seconds, so two exports with the same image name in the same
        // second target the same file.
        ImagePrefixe = System.DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss-");

        string filePath;
        if (File.Exists(Application.dataPath + "/../gp.lock")) 
        {
            filePath = @"C:/Users/" + System.Environment.UserName + "/AppData/LocalLow/Solvira/GPData/Images/";
            try
            {
                if (!Directory.Exists(filePath)) {
                    Directory.CreateDirectory(filePath);
                }
            }
            catch (IOException ioExp)
            {
                Debug.LogError(ioExp.Message);
            }

            // The file name is the exercise, then the timestamp, then imageName, with no separator
            // after the exercise; no extension is added, so imageName has to supply it.
            File.WriteAllBytes(filePath + "/" + Variables.Instance.CurrentExercise.ToString() + ImagePrefixe + imageName, texture.EncodeToPNG());
           return;
        }
        else {
            string tmpPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
            tmpPath += "/Solvira/Images " + Variables.Instance.CurrentExercise.ToString();
            try
            {
                if (!Directory.Exists(tmpPath)) {
                    Directory.CreateDirectory(tmpPath);
                }
            }
            catch (IOException ioExp)
            {
                Debug.LogError("Could not save PNG image to the path " + tmpPath);
                Debug.LogError(ioExp.Message);
            }

            File.WriteAllBytes(tmpPath + "/" + Variables.Instance.CurrentExercise.ToString() + ImagePrefixe + imageName, texture.EncodeToPNG());
        }
    }
}
