# 替身：注入器。在同目录的 unified_loader.trace 里留一行，然后退出。
import os
open(os.path.join(os.path.dirname(os.path.abspath(__file__)), "unified_loader.trace"), "a").write("injected\n")
