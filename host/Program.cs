/*
 * Boots the game, runs each non-blank input line as a Host command and prints its result, and
 * stops on quit, at the end of input or after Application.Quit.
 */
using System;

// ゲームの起動: シーン Main を読み込み、1行ずつコマンドを読む
public static class Program {
	public static void Main() {
		Host.Boot();
		string line;
		while (!Host.Done && (line = Console.ReadLine()) != null) {
			if (line.Trim() == "quit") break;
			if (line.Trim() == "") continue;
			try {
				Console.Write(Host.Run(line));
			}
			catch (Exception e) {
				Console.WriteLine("error: " + e.Message);
			}
		}
	}
}
