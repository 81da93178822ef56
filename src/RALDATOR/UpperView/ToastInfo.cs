/*
 * Plain holder for the text that a toast container displays.
 */
namespace RALDATOR.UpperView {
	    public class ToastInfo {
        public string message;

        public ToastInfo(string message) {
            this.message = message;
        }
    }
}
