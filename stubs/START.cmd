#!/bin/sh
# 替身：游戏私服。把自己的 PID 记进同目录的 START.trace，然后一直运行到被结束。
echo $$ >> "$(dirname "$0")/START.trace"
exec sleep infinity
