/*
 * Holds an achievement's name, code and a counter starting at zero; set_Count drops negative
 * values, so an increase_Count step that would take the count below zero leaves it unchanged.
 */
namespace com.torvevio.TQ.engine {
	public class Achievement {
		private string _name;
		private string _GPCode;
		private int _count;
		
		public Achievement(string n, string code) {
			_name = n;
			_GPCode = code;
			_count = 0;
		}
		
		public virtual string get_Name() {
			return _name;
		}
		
		public virtual string get_GPCode() {
			return _GPCode;
		}
		
		public virtual int get_Count() {
			return _count;
		}
		
		public virtual void  set_Count(int c) {
			if (c >= 0) {
				_count = c;
			}
		}
		
		public virtual void  increase_Count(int incr) {
			set_Count(_count + incr);
		}
	}
}
