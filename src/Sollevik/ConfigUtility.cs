/*
 * Loads three optional JSON configurations bundled as text assets under Resources and deserializes
 * each into its own config type with JsonFx. Each getter reads the asset again on every call and
 * returns null when the asset is absent. Generator.GetMockError uses the mock config to decide
 * whether to fabricate an error.
 */
using UnityEngine;

namespace Sollevik {
    public class ConfigUtility {

        public ConfigUtility() {

        }

        public static MockConfig GetMock() {

            MockConfig config = null;
            var text = Resources.Load("sollevik-mock", typeof(TextAsset)) as TextAsset;
            if (text != null) {
                config = JsonFx.JsonReader.Deserialize<MockConfig>(text.text);    
            }
            
            return config;
        }

        public static SdkConfig GetSdk() {

            SdkConfig config = null;
            var text = Resources.Load("sollevik-sdk", typeof(TextAsset)) as TextAsset;
            if (text != null) {
                config = JsonFx.JsonReader.Deserialize<SdkConfig>(text.text);    
            }
            
            return config;
        }

        public static WebConfig GetWeb() {

            WebConfig config = null;
            var text = Resources.Load("sollevik-web", typeof(TextAsset)) as TextAsset;
            if (text != null) {
                config = JsonFx.JsonReader.Deserialize<WebConfig>(text.text);    
            }
            
            return config;
        }
    }
}
