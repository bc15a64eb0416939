#!/bin/sh
# Stand-in for the SUT configuration tool PETSEnableWrapper.cmd: "USER PASSWORD" enables the
# agent's host configuration for USER, recorded in hostconfig.state in the working folder.
[ -n "$1" ] || { echo "usage: PETSEnableWrapper.cmd USER PASSWORD" >&2; exit 1; }
echo "enabled for $1" > hostconfig.state
